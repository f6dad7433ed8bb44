// Stand-in for Google Play services availability (Android.Gms.Common), Android.Media tones, Material snackbars and Xamarin.Essentials' display info.
using System;
using Android.Content;
using Android.Views;

namespace Android.Gms.Common
{
	public partial class ConnectionResult
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
	}

	// The device has Play services installed.
	public partial class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
	}
}

namespace Android.Media
{
	public enum Stream
	{
		VoiceCall = 0,
		System = 1,
		Ring = 2,
		Music = 3,
		Alarm = 4,
		Notification = 5,
		Dtmf = 8
	}

	public enum Tone
	{
		Dtmf0 = 0,
		PropBeep = 24,
		PropAck = 25,
		PropNack = 26,
		PropPrompt = 27,
		PropBeep2 = 28,
		CdmaAlertCallGuard = 93,
		CdmaPip = 35
	}

	public partial class ToneGenerator : Java.Lang.Object
	{
		public const int MaxVolume = 100;

		public ToneGenerator(Stream streamType, int volume)
		{
		}

		public bool StartTone(Tone toneType, int durationMs)
		{
			AndroidHost.Device.Print("beep");
			return true;
		}
	}
}

namespace Google.Android.Material.Snackbar
{
	public partial class Snackbar : Java.Lang.Object
	{
		public const int LengthIndefinite = -2;
		public const int LengthShort = -1;
		public const int LengthLong = 0;

		readonly View view;
		readonly string text;
		string actionText;
		Action<View> action;

		Snackbar(View view, string text)
		{
			this.view = view;
			this.text = text;
		}

		public static Snackbar Make(View view, string text, int duration)
		{
			if (view == null)
				throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view.");
			return new Snackbar(view, text);
		}

		public static Snackbar Make(View view, int resId, int duration) => Make(view, view?.Context.GetString(resId), duration);

		public Snackbar SetAction(string text, Action<View> listener)
		{
			actionText = text;
			action = listener;
			return this;
		}

		public Snackbar SetAction(int resId, Action<View> listener) => SetAction(view.Context.GetString(resId), listener);

		public void Show()
		{
			AndroidHost.Device.Print("snackbar: " + text + (actionText != null ? " [" + actionText + "]" : ""));
		}
	}
}

namespace Xamarin.Essentials
{
	public static partial class Platform
	{
		public static void Init(Android.App.Application application)
		{
		}
	}

	public partial struct DisplayInfo
	{
		public DisplayInfo(double width, double height, double density)
		{
			Width = width;
			Height = height;
			Density = density;
		}

		public double Width { get; }
		public double Height { get; }
		public double Density { get; }
	}

	public static partial class DeviceDisplay
	{
		// The phone's screen in pixels.
		public static DisplayInfo MainDisplayInfo => new DisplayInfo(AndroidHost.Device.ScreenWidth, AndroidHost.Device.ScreenHeight, new Android.Util.DisplayMetrics().Density);
	}
}
