/*
 * Shows a live camera preview on a SurfaceView, decodes QR codes from its frames with ZXing, and
 * hands each decoded text to the owning QrScannerActivity. The surface callbacks drive the
 * lifecycle: SurfaceCreated opens the camera through InitCamera, SurfaceChanged starts the preview
 * and frame callbacks, and SurfaceDestroyed releases everything through Destroy. The width and
 * height fields, set when the preview starts, tell OnPreviewFrame how to read each frame buffer.
 * Auto-focus can run as a self-renewing chain, started by ResumeAutoFocus or by startPreview when
 * continuous focus is rejected, in which each OnAutoFocus callback starts the next cycle at least
 * 250 ms after the last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.Content;
using Android.Hardware;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared.UI_Helper;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using static Android.App.ActivityManager;
using static Android.Provider.Settings;
using static com.bralavel.mobile.shared.ErrorLogging;

namespace BralaVel
{
    internal class QrReaderLegacy : SurfaceView, ISurfaceHolderCallback, Android.Hardware.Camera.IAutoFocusCallback, Android.Hardware.Camera.IPreviewCallback
    {
        private QrScannerActivity activity;
        ISurfaceHolder surface_holder;
        public Android.Hardware.Camera camera;
        /// <summary>
        /// Guards startPreview and stopPreview so repeated surface changes neither start the
        /// preview twice nor stop it when it is not running.
        /// </summary>
        bool previewIsRunning;
        public bool SupportsFlashlight;
        public bool SupportsMultipleCameras;
        public bool IsFlashlightOn;
        /// <summary>
        /// Dimensions of the preview frames that are actually being delivered; OnPreviewFrame needs
        /// them to read the byte buffer, so they must match the preview size applied to the camera.
        /// </summary>
        int width, height;
        MultiFormatReader reader;
        Action onCameraInitialised;
        bool canAutoFocus;
        bool canContinuousAutoFocus;
        /// <summary>
        /// Starts at construction time, so a focus callback arriving within 250 ms of construction
        /// is deferred like any other early one.
        /// </summary>
        DateTime LastUtcFocus = DateTime.UtcNow;

        public QrReaderLegacy(QrScannerActivity activity, Action onCameraInitialised) : base(activity)
        {
            this.activity = activity;
            this.onCameraInitialised = onCameraInitialised;
            
            // Restricts decoding to QR codes, with no harder or inverted passes, which keeps the
            // decode of each frame light.
            MobileBarcodeScanningOptions opts = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE },
                UseNativeScanning = false,
                TryHarder = false,
                DelayBetweenAnalyzingFrames = 50,
                DelayBetweenContinuousScans = 50,
                InitialDelayBeforeAnalyzingFrames = 50,
                TryInverted = false
            };
            reader = opts.BuildMultiFormatReader();

            surface_holder = this.Holder;
            surface_holder.AddCallback(this); // Needed to get callbacks to members after ctor
            surface_holder.SetType(SurfaceType.PushBuffers);
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // InitCamera is also public, so once a camera is open, a recreated surface does not
            // open a second one.
            if (camera == null) InitCamera(holder);
        }

        bool CameraPermissionGranted
        {
            get
            {
                Log.Info("BRALAVEL", "Camera permission = " + AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.Camera).ToString());
                return AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
            }
        }

        public void InitCamera(ISurfaceHolder holder)
        {
            // Without permission, the method returns before opening a camera, so camera stays null
            // and startPreview does nothing until InitCamera runs again.
            if (!CameraPermissionGranted)
            {
                CameraHelper.RequestCameraPermission(activity, this);
                return;
            }

            // On re-initialisation, the old camera is detached from frame callbacks before Release
            // so no frame reaches OnPreviewFrame from a released camera.
            if (camera != null)
            {
                try
                {
                    camera.SetPreviewCallback(null);
                    camera.Release();
                    camera = null;
                }
                catch
                {

                }
            }

            int nCameras = Android.Hardware.Camera.NumberOfCameras;
            Log.Info("BRALAVEL", "Number of cameras = " + nCameras.ToString());
            Android.Hardware.Camera.CameraInfo cameraInfo = new Android.Hardware.Camera.CameraInfo();

            // This loop only logs each camera's orientation; it does not affect which camera is
            // opened.
            for (int i = 0; i < nCameras; i++)
            {
                Android.Hardware.Camera.GetCameraInfo(i, cameraInfo);
                Log.Info("BRALAVEL", "Camera info[" + i.ToString() + "]: " + cameraInfo.Orientation.ToString());
            }

            try
            {
                camera = Android.Hardware.Camera.Open(UserInterface.cameraId);
            }
            catch (Exception ex)
            {
                SendError(ex, false);
                Toast.MakeText(activity, "Failed to open primary camera", ToastLength.Long).Show();
                Log.Error("BRALAVEL", "Failed to open primary camera.");

                try
                {
                    // The fallback to camera index 1 runs only when opening UserInterface.cameraId
                    // threw.
                    if (camera == null) camera = Android.Hardware.Camera.Open(1);
                    Log.Info("BRALAVEL", "Was able to open secondary camera.");
                }
                catch(Exception ex2)
                {
                    SendError(ex2, false);
                    Toast.MakeText(activity, "Failed to open secondary camera", ToastLength.Long).Show();
                    Log.Error("BRALAVEL", "Failed to open secondary camera");
                }
            }

            // If both opens failed, the flash checks, the surface binding and onCameraInitialised
            // are all skipped.
            if (camera == null) return;

            try
            {
                if (Android.Hardware.Camera.NumberOfCameras >= 2) SupportsMultipleCameras = true;
            }
            catch
            {

            }

            try
            {
                var supportedFlashModes = camera.GetParameters().SupportedFlashModes;

                // "torch" is the flash mode that keeps the light on continuously, which is what
                // SupportsFlashlight reports to callers.
                if (supportedFlashModes != null && supportedFlashModes.Contains("torch"))
                    SupportsFlashlight = true;
                else
                    SupportsFlashlight = false;
            }
            catch
            {

            }
            // This binds the preview to the surface; frames only start flowing once startPreview
            // calls StartPreview.
            camera.SetPreviewDisplay(holder);

            onCameraInitialised?.Invoke();
        }

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int w, int h)
        {
            startPreview();
        }

        public void startPreview()
        {
            if (!previewIsRunning && camera != null)
            {
                if (camera == null) return;

                Android.Hardware.Camera.Parameters param;

                try
                {
                    param = camera.GetParameters();
                }
                catch
                {
                    Toast.MakeText(Context, "Camera is in a bad state.", ToastLength.Long).Show();
                    return;
                }

                if (param == null) return;

                // Provisional values from the camera's current preview size; they are replaced
                // below once the chosen size has been set.
                width = param.PreviewSize.Width;
                height = param.PreviewSize.Height;

                try
                {
                    // Rotating to 90 degrees turns only the on-screen preview for portrait; the
                    // frame bytes passed to OnPreviewFrame stay in the sensor's landscape layout.
                    camera.SetDisplayOrientation(90);
                }
                catch
                {

                }

                Android.Hardware.Camera.Size size = CameraHelper.SelectLowestResolutionMatchingDisplayAspectRatio(param.SupportedPreviewSizes, Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width, Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height);
                param.SetPreviewSize(size.Width, size.Height);

                width = size.Width;
                height = size.Height;

                try
                {
                    // The preview size is committed on its own first, so if the device rejects the
                    // focus mode in the second SetParameters call, the size change is still kept.
                    camera.SetParameters(param);
                }
                catch { }

                try
                {
                    canAutoFocus = Android.App.Application.Context.PackageManager.HasSystemFeature(global::Android.Content.PM.PackageManager.FeatureCameraAutofocus);
                    param.FocusMode = "continuous-picture";
                }
                catch { }

                try
                {
                    camera.SetParameters(param);
                }
                catch
                {
                    // When continuous focus is refused, a manual auto-focus cycle is started
                    // instead; its completion enters OnAutoFocus, which keeps the chain going.
                    if (canAutoFocus && camera != null)
                    {
                        try
                        {
                            camera.AutoFocus(this);
                        }
                        catch
                        {
                            canAutoFocus = false;
                        }
                    }
                }

                try
                {
                    camera.SetPreviewCallback(this);
                    camera.StartPreview();
                    // previewIsRunning becomes true only after StartPreview returns, so a failed
                    // start leaves startPreview retryable on the next surface change.
                    previewIsRunning = true;
                }
                catch (Exception)
                {
                    stopPreview();
                }
            }
        }

        /// <summary>
        /// Starts one focus cycle, and OnAutoFocus then renews it; failures are swallowed so a
        /// camera in a bad state does not break the caller.
        /// </summary>
        public void ResumeAutoFocus()
        {
            if (!canAutoFocus) return;

            try
            {
                camera.AutoFocus(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Intentionally does nothing further. Focus cycles go on until the camera stops, and are
        /// not cancelled here.
        /// </summary>
        public void PauseAutoFocus()
        {
            if (!canAutoFocus) return;
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            Destroy();
        }

        /// <summary>
        /// Setting camera to null afterwards lets a later SurfaceCreated open the camera again
        /// through InitCamera.
        /// </summary>
        public void Destroy()
        {
            stopPreview();
            if (camera != null)
            {
                try
                {
                    camera.SetPreviewCallback(null);
                    camera.Release();
                    camera = null;
                    previewIsRunning = false;
                }
                catch
                {

                }
            }
        }

        public void OnPreviewFrame(byte[] bytes, Android.Hardware.Camera camera)
        {
            // Frames arriving within 0.25 s of the activity's last successful scan are dropped
            // without decoding, which stops the same code from being reported over and over.
            if (activity.lastSuccessfullScanUtc <= DateTime.UtcNow.AddSeconds(-0.25)) //0.25s seconds since previous scan
            {
                Result rawResult = null;
                try
                {
                    
                    // For landscape frames, the crop keeps the centre and trims the sides by 80%
                    // of the excess width. For example, with a 1280x720 preview, (1280-720)/2 =
                    // 280, times 0.8 = 224, so the crop starts at X = 224 with width 1280 - 448 =
                    // 832.
                    Rectangle cropRect = new Rectangle(0, 0, width, height);

                    if (width > height)
                    {
                        int padding = (int)(((width - height) / 2) * 0.8);
                        cropRect.X = padding;
                        cropRect.Width = width - (padding * 2);
                    }
                    
                    // The leading width*height bytes of the frame are read as the luminance plane,
                    // which is all the binarizer needs.
                    var luminanceSource = new PlanarYUVLuminanceSource(bytes, width, height, cropRect.Left, cropRect.Top, cropRect.Width, cropRect.Height, false);
                    BinaryBitmap bitmap = new BinaryBitmap(new HybridBinarizer(luminanceSource));

                    // decodeWithState reuses the QR-only hints already set on reader instead of
                    // resetting them for each frame.
                    rawResult = reader.decodeWithState(bitmap);

                    bitmap = null;
                    bytes = null;

                    if (rawResult != null)
                    {

                        if (!string.IsNullOrEmpty(rawResult?.Text))
                        {
                            activity.OnQrScan(rawResult.Text, true);
                        }
                    }
                }
                catch (ReaderException)
                {

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
            if (!canAutoFocus) return;
            // Each completed focus cycle immediately starts the next one, but no sooner than 250
            // ms after the previous start.
            if (LastUtcFocus < DateTime.UtcNow.AddMilliseconds(-250))
            {
                try
                {
                    if (camera != null)
                    {
                        camera.AutoFocus(this);
                        LastUtcFocus = DateTime.UtcNow;
                    }
                }
                catch
                {

                }
            }
            else
            {
                // A cycle that ends inside the 250 ms starts the next one once they have passed.
                new System.Threading.Thread(() => { System.Threading.Thread.Sleep(250); OnAutoFocus(success, camera); }).Start();
            }
        }

        public void stopPreview()
        {
            // This only stops the preview; the preview callback stays registered until Destroy
            // clears it.
            if (previewIsRunning && camera != null)
            {
                camera?.StopPreview();
                previewIsRunning = false;
            }
        }
    }
}
