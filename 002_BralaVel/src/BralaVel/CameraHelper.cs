/*
 * Camera helpers: a permission check, a permission request that first shows a Snackbar explanation
 * when Android recommends one, and a picker for a camera preview size. Every request uses
 * REQUEST_CAMERA as its code, so the result reaches the activity under that code.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared;
using Google.Android.Material.Snackbar;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace BralaVel
{
    internal class CameraHelper
    { 
        /// <summary>
        /// Returns at once when permission is held; otherwise asks either through a Snackbar whose
        /// OK action makes the request, or directly.
        /// </summary>
        public static void RequestCameraPermission(Activity activity, View contextView)
        {
            if (CameraPermissionGranted(activity))
                return;

            // True after the user has refused before, so an explanation is shown before asking
            // again.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(activity, Android.Manifest.Permission.Camera))
            {
                Log.Info("QrScannerActivity", "Displaying camera permission rationale to provide additional context.");

                // The Snackbar is built on the UI thread and stays until the user taps OK, which
                // makes the request.
                activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(contextView, BralaVel.Resource.String.camera_access_required, Snackbar.LengthIndefinite)
                        .SetAction(BralaVel.Resource.String.ok, obj => ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.Camera }, (int)Permissions.RequestedPermissionFlags.REQUEST_CAMERA))
                        .Show();
                });
                
            }
            else
            {
                
                // The result arrives in the activity's OnRequestPermissionsResult.
                ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.Camera }, (int)Permissions.RequestedPermissionFlags.REQUEST_CAMERA);
            }
        }
        public static bool CameraPermissionGranted(Context context)
        {
            return ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.Camera) == Permission.Granted;
        }

        /// <summary>
        /// Example: for a 1080 by 1920 display the target ratio is about 1.78; sizes 1920x1080 and
        /// 1280x720 both pass the 0.1 tolerance, with height gaps 840 and 1200, so 1920x1080 is
        /// returned. The result is null for an empty list, or when no size matches the ratio and
        /// none reaches 640x360.
        /// </summary>
        public static Android.Hardware.Camera.Size SelectLowestResolutionMatchingDisplayAspectRatio(IList<Android.Hardware.Camera.Size> availableResolutions, double displayWidth, double displayHeight)
        {
            Android.Hardware.Camera.Size previewSize = null;

            var tolerance = .1;
            double targetRatio = displayHeight / displayWidth;
            var targetHeight = displayHeight; // to match the app window size
            var minDiff = double.MaxValue;

            // Fallback used when no size passes the ratio test: the widest size of at least
            // 640x360.
            previewSize = availableResolutions.Where(x => x.Width >= 640 && x.Height >= 360).OrderByDescending(x => x.Width).FirstOrDefault();


            // Try to find an size match aspect ratio and size
            foreach (var size in availableResolutions)
            {
                var ratio = (double)size.Width / size.Height;
                if (Math.Abs(ratio - targetRatio) > tolerance)
                    continue;

                // Strict less-than, so on an equal height gap the earlier size in the list is
                // kept.
                if (Math.Abs(size.Height - targetHeight) < minDiff)
                {
                    minDiff = Math.Abs(size.Height - targetHeight);
                    previewSize = size;
                }

            }

            return previewSize;
        }
    }
}
