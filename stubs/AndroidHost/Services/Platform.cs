// Stand-in for Google Play services availability (Android.Gms.Common), Android.Media tones, Material snackbars and Xamarin.Essentials' display info.
using System;
using Android.Content;
using Android.Views;

namespace Android.Gms.Common
{
	public partial class ConnectionResult
	{
		public const int Success = 0;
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
		Notification = 5
	}

	public enum Tone
	{
		PropBeep = 24
	}

	public partial class ToneGenerator : Java.Lang.Object
	{
		public const int MaxVolume = 100;

		public ToneGenerator(Stream streamType, int volume)
		{
		}

		/// <summary>
		/// Prints one line instead of playing a tone; toneType and durationMs are ignored.
		/// </summary>
		public void StartTone(Tone toneType, int durationMs) => AndroidHost.Device.Print("beep");
	}
}

namespace Google.Android.Material.Snackbar
{
	public partial class Snackbar : Java.Lang.Object
	{
		public const int LengthIndefinite = -2;

		View view;
		string text, actionText;

		public static Snackbar Make(View view, int resId, int duration)
		{
			if (view == null)
				throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view.");
			// The duration is not kept, so Show prints the text once whatever length was asked
			// for.
			return new Snackbar { view = view, text = view.Context.GetString(resId) };
		}

		// The device shows the action's text; nothing taps it.
		public Snackbar SetAction(int resId, Action<View> listener)
		{
			actionText = view.Context.GetString(resId);
			return this;
		}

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
		public DisplayInfo(double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; }
		public double Height { get; }
	}

	public static partial class DeviceDisplay
	{
		// The phone's screen in pixels.
		public static DisplayInfo MainDisplayInfo => new DisplayInfo(AndroidHost.Device.ScreenWidth, AndroidHost.Device.ScreenHeight);
	}
}
