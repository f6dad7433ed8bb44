// Stand-in for Android.Hardware.Camera (the legacy camera API): two cameras whose preview frames come from the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace Android.Hardware
{
	public partial class Camera
	{
		public interface IPreviewCallback
		{
			void OnPreviewFrame(byte[] data, Camera camera);
		}

		public interface IAutoFocusCallback
		{
			void OnAutoFocus(bool success, Camera camera);
		}

		public partial class CameraInfo
		{
			public int Orientation;
		}

		public partial class Size
		{
			public int Width;
			public int Height;

			internal Size(int width, int height)
			{
				Width = width;
				Height = height;
			}
		}

		public partial class Parameters
		{
			public Size PreviewSize { get; private set; }
			public IList<Size> SupportedPreviewSizes { get; internal set; }
			public IList<string> SupportedFlashModes { get; internal set; }
			internal IList<string> SupportedFocusModes;
			public string FlashMode { get; set; }
			public string FocusMode { get; set; }

			internal Parameters Copy() => (Parameters)MemberwiseClone();

			public void SetPreviewSize(int width, int height)
			{
				PreviewSize = new Size(width, height);
			}
		}

		// Camera 0 looks out of the back and has a torch; camera 1 looks out of the front.
		public static int NumberOfCameras => 2;

		internal static readonly List<Camera> opened = new List<Camera>();

		internal readonly int id;
		Parameters parameters;
		bool released;
		internal ISurfaceHolder display;
		internal IPreviewCallback previewCallback;
		internal bool previewing;

		Camera(int id)
		{
			this.id = id;
			parameters = new Parameters();
			parameters.SupportedPreviewSizes = new List<Size> { new Size(640, 480), new Size(1280, 720) };
			parameters.SupportedFocusModes = id == 0 ? new List<string> { "auto", "continuous-picture", "continuous-video" } : new List<string> { "fixed" };
			parameters.SupportedFlashModes = id == 0 ? new List<string> { "off", "torch" } : null;
			parameters.FocusMode = parameters.SupportedFocusModes[0];
			parameters.FlashMode = id == 0 ? "off" : null;
			parameters.SetPreviewSize(640, 480);
		}

		public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
		{
			CheckId(cameraId);
			cameraInfo.Orientation = cameraId == 0 ? 90 : 270;
		}

		public static Camera Open(int cameraId)
		{
			CheckId(cameraId);
			lock (opened)
			{
				if (opened.Exists(c => c.id == cameraId))
					throw new Java.Lang.RuntimeException("Fail to connect to camera service");
				var camera = new Camera(cameraId);
				opened.Add(camera);
				return camera;
			}
		}

		static void CheckId(int cameraId)
		{
			if (cameraId < 0 || cameraId >= NumberOfCameras)
				throw new Java.Lang.RuntimeException("Unknown camera ID " + cameraId);
		}

		void CheckOpen()
		{
			if (released)
				throw new Java.Lang.RuntimeException("Camera is being used after Camera.release() was called");
		}

		public Parameters GetParameters()
		{
			CheckOpen();
			return parameters.Copy();
		}

		// Refuses values the camera does not support, as the driver does.
		public void SetParameters(Parameters p)
		{
			CheckOpen();
			if (!parameters.SupportedPreviewSizes.Any(s => s.Width == p.PreviewSize.Width && s.Height == p.PreviewSize.Height)
				|| (p.FocusMode != null && !parameters.SupportedFocusModes.Contains(p.FocusMode))
				|| (p.FlashMode != null && (parameters.SupportedFlashModes == null || !parameters.SupportedFlashModes.Contains(p.FlashMode))))
				throw new Java.Lang.RuntimeException("setParameters failed");
			if (previewing && (p.PreviewSize.Width != parameters.PreviewSize.Width || p.PreviewSize.Height != parameters.PreviewSize.Height))
				throw new Java.Lang.RuntimeException("setParameters failed");
			parameters = p.Copy();
		}

		/// <summary>
		/// The angle is ignored in this stub, unlike Android, which rotates the preview.
		/// </summary>
		public void SetDisplayOrientation(int degrees)
		{
			CheckOpen();
		}

		public void SetPreviewDisplay(ISurfaceHolder holder)
		{
			CheckOpen();
			display = holder;
		}

		public void SetPreviewCallback(IPreviewCallback cb)
		{
			CheckOpen();
			previewCallback = cb;
		}

		public void StartPreview()
		{
			CheckOpen();
			previewing = true;
		}

		public void StopPreview()
		{
			CheckOpen();
			previewing = false;
		}

		public void AutoFocus(IAutoFocusCallback cb)
		{
			CheckOpen();
			if (!previewing)
				throw new Java.Lang.RuntimeException("autoFocus failed");
			// Success is always reported in this stub, after a post; Android reports whether
			// focusing actually worked.
			AndroidHost.Device.Post(() => cb?.OnAutoFocus(true, this));
		}

		public void Release()
		{
			if (released)
				return;
			released = true;
			previewing = false;
			previewCallback = null;
			lock (opened)
				opened.Remove(this);
		}

		internal Size CurrentPreviewSize => parameters.PreviewSize;
	}
}
