/*
 * Runs a Google Vision detector for QR and Data Matrix codes on a camera preview drawn to a
 * surface view, and reports each non-empty decoded value through onBarcodeFound. The constructor
 * posts setup to the main thread: it builds the detector, wraps it in a camera source, and
 * registers this object as the surface callback and as the detector's processor. The camera starts
 * when the surface is created, provided camera permission is held, and stops when the surface is
 * destroyed. Release frees the camera source and the detector. The camera property reaches the
 * camera source's internal Camera field through Java reflection.
 */
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.OS;
using Android.Views;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.UI_Helper;
using System;
using Google.Android.Material.Snackbar;
using Xamarin.Essentials;
using Android.Hardware.Camera2;
using Android.Content.PM;
using Android.Hardware.Camera2.Params;
using Android.Util;
using Android.Hardware;
using Android.Media;

using Java.Lang.Reflect;
using Android.Gms.Vision.Camera;
using System.Threading;
using System.Runtime.CompilerServices;
using BralaVel.Resources.Classes.QR_Reader;

namespace BralaVel
{
    internal class QrReaderGoogleVision : BarcodeScannerCameraSurface, global::Android.Gms.Vision.Detector.IProcessor
    {
        /// <summary>
        /// Reads each declared field of the camera source typed android.hardware.Camera after
        /// making it accessible; if there are several, the last one read wins. Returns null when
        /// none is found or a read fails, and failures are logged. The setter ignores its value.
        /// </summary>
        public override Android.Hardware.Camera camera
        {
#pragma warning disable CS0618 // Type or member is obsolete
            get
            {
                Java.Lang.Reflect.Field[] fields = cameraSource.Class.GetDeclaredFields();
                Camera camera = null;
                try
                {

                    foreach (Java.Lang.Reflect.Field field in fields)
                    {
                        if (field.Type.CanonicalName == "android.hardware.Camera")
                        {
                            field.Accessible = true;
                            try
                            {
                                camera = (Android.Hardware.Camera)field.Get(cameraSource);
                            }
                            catch (Exception e)
                            {
                                ErrorLogging.SendError(e);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorLogging.SendError(e);
                }
                return camera;
            }
            set
            {
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Built in the posted setup on the main thread, so it stays null until that work has run.
        /// </summary>
        public CameraSource cameraSource;
        public Android.Gms.Vision.Barcodes.BarcodeDetector barcodeDetector;
        public QrReaderGoogleVision(Android.App.Activity context, Action<string, bool> onBarcodeFound, SurfaceView surfaceView, Action onCameraInitialised, Action onDetectorNotOperational) :
                base(context, onBarcodeFound, surfaceView, onCameraInitialised, onDetectorNotOperational)
        {
            OnCreate();
        }

        void OnCreate()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                barcodeDetector = new BarcodeDetector.Builder(context)
                .SetBarcodeFormats(BarcodeFormat.QrCode | BarcodeFormat.DataMatrix)
                .Build();

                var multiDetector = new MultiDetector.Builder()
                    .Add(barcodeDetector)
                    .Build();

                Android.Util.Size size = SelectCameraPreviewSize();
                cameraSource = new CameraSource.Builder(context, multiDetector)
                .SetRequestedPreviewSize(size.Width, size.Height)
                .SetFacing(UserInterface.cameraId == 0 ? CameraFacing.Back : CameraFacing.Front)
                .SetAutoFocusEnabled(true)
                .Build();


                // Registering as the surface callback is what makes SurfaceCreated start the
                // camera.
                surfaceView.Holder.AddCallback(this);
                // From here on, detections are delivered to ReceiveDetections.
                barcodeDetector.SetProcessor(this);

                // If the detector is not ready, a background thread checks again after 5 seconds
                // and calls onDetectorNotOperational only if it is still not ready.
                if (barcodeDetector.IsOperational == false)
                {
                    new Thread(() =>
                    {
                        Thread.Sleep(5000);
                        if (barcodeDetector.IsOperational == false)
                        {
                            onDetectorNotOperational?.Invoke();
                        }
                    }).Start();
                }
            });
        }

        #region Vision detector

        /// <summary>
        /// Each item with a non-empty raw value is passed on with playSound true, so several codes
        /// in one frame give several callbacks. An error on one item is logged and the remaining
        /// items are still processed.
        /// </summary>
        public void ReceiveDetections(Detector.Detections? detections)
        {
            Android.Util.SparseArray detectedItems = detections.DetectedItems;
            if (detectedItems.Size() == 0)
                return;

            for (int i = 0; i < detectedItems.Size(); i++)
            {
                try
                {
                    var barcode = (Barcode)detectedItems.ValueAt(i);
                    if (barcode == null || string.IsNullOrEmpty(barcode?.RawValue))
                        continue;
                    onBarcodeFound?.Invoke(barcode.RawValue, true);
                }
                catch (Exception e)
                {
                    ErrorLogging.SendError(e);
                }
            }
        }
        #endregion

        #region camera-handling

        public override void SurfaceCreated(ISurfaceHolder holder)
        {
            // Without permission it asks for it and returns without starting the camera.
            if (CameraHelper.CameraPermissionGranted(context) == false)
            {
                CameraHelper.RequestCameraPermission(context, surfaceView);
                return;
            }
            try
            {
                // A start failure is reported and onCameraInitialised is not called.
                cameraSource.Start(surfaceView.Holder);

            }
            catch (Exception e)
            {
                ErrorLogging.SendError(e);
                return;
            }
            onCameraInitialised?.Invoke();
        }

        public override void SurfaceDestroyed(ISurfaceHolder holder)
        {
            cameraSource.Stop();
        }

        public override void SurfaceChanged(ISurfaceHolder holder, global::Android.Graphics.Format format, int w, int h)
        {
        }

        /// <summary>
        /// The null-conditional calls let Release run before the setup has built these objects.
        /// </summary>
        public override void Release()
        {
            cameraSource?.Release();
            barcodeDetector?.Release();
        }
        #endregion
    }
}
