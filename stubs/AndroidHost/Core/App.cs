// Stand-in for Android.App (Application, Activity, attributes), AndroidX.AppCompat and the AndroidX permission helpers.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public partial class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class ApplicationAttribute : Attribute
	{
		public bool Debuggable { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public partial class IntentFilterAttribute : Attribute
	{
		/// <summary>
		/// The actions are dropped here, while in Xamarin.Android the attribute keeps them for the
		/// generated manifest.
		/// </summary>
		public IntentFilterAttribute(string[] actions)
		{
		}
	}

	public enum Importance
	{
		Foreground = 100,
		Cached = 400
	}

	public partial class ActivityManager : Java.Lang.Object
	{
		public partial class RunningAppProcessInfo : Java.Lang.Object
		{
			public Importance Importance;
		}

		public static void GetMyMemoryState(RunningAppProcessInfo outState)
		{
			// Android reports the process's real importance. This stub gives Foreground only while
			// the top activity is resumed and no outside screen shows, and Cached otherwise.
			outState.Importance = Device.TopActivity?.resumed == true && Device.outside == null ? Importance.Foreground : Importance.Cached;
		}
	}

	public partial class Application : ContextWrapper
	{
		public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public static Context Context { get; internal set; }

		public virtual void OnCreate()
		{
		}
	}

	public partial class Service : ContextWrapper
	{
	}

	public partial class Activity : ContextWrapper
	{
		internal bool resumed, finishing, destroyed;
		Window window;

		public Intent Intent { get; set; }
		public Application Application => (Application)Android.App.Application.Context;
		public Window Window => window ??= new Window(this);
		public Window WindowManager => Window;
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public bool HasWindowFocus { get; private set; }
		public bool IsDestroyed => destroyed;

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		public virtual bool OnPrepareOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual void Finish()
		{
			if (finishing)
				return;
			finishing = true;
			Device.Post(Device.Settle);
		}

		// No view of the app takes touches itself: they reach it only through the activity's override.
		public virtual bool DispatchTouchEvent(MotionEvent ev)
		{
			return false;
		}

		public void RunOnUiThread(Action action)
		{
			if (Device.IsUiThread)
				action();
			else
				Device.Post(action);
		}

		// No screen of the app sets a result, so the request code goes nowhere.
		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Device.StartFrom(intent);
		}

		public void SetContentView(int layoutResId)
		{
			SetContentView(LayoutInflater.Inflate(layoutResId, null));
		}

		public void SetContentView(View view)
		{
			Window.Content.RemoveAllViewsInLayout();
			Window.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public void AddContentView(View view, ViewGroup.LayoutParams layoutParams)
		{
			Window.Content.AddView(view, layoutParams);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public View FindViewById(int id)
		{
			return Window.DecorView.FindViewById(id);
		}

		// Lifecycle steps the device runs, in Android's order.
		internal void PerformCreate()
		{
			// savedInstanceState is always null here, since the stub never recreates an activity,
			// whereas Android passes the saved state after a recreation.
			OnCreate(null);
		}

		internal void PerformResume()
		{
			resumed = true;
			OnResume();
			if (!resumed)
				return;
			HasWindowFocus = true;
			OnWindowFocusChanged(true);
			Window.DecorView.ViewTreeObserver.RaiseGlobalLayout();
			Device.SyncSurfaces(this);
		}

		internal void PerformPause()
		{
			if (!resumed)
				return;
			resumed = false;
			OnPause();
			if (HasWindowFocus)
			{
				HasWindowFocus = false;
				OnWindowFocusChanged(false);
			}
			Device.DestroySurfaces(this);
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void PerformDestroy()
		{
			if (destroyed)
				return;
			destroyed = true;
			OnStop();
		}
	}
}

namespace AndroidX.AppCompat.App
{
	public partial class AppCompatActivity : Android.App.Activity
	{
	}
}

namespace AndroidX.Core.Content
{
	public static partial class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission)
		{
			return Device.PermissionOf(permission);
		}
	}
}

namespace AndroidX.Core.App
{
	public partial class ActivityCompat
	{
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
		{
			Device.RequestPermissions(activity, permissions, requestCode);
		}

		public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission)
		{
			return Device.WasDenied(permission);
		}
	}
}
