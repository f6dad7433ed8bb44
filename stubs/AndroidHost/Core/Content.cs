// Stand-in for Android.Content, Android.Content.PM/Res, Android.OS, Android.Provider and Android.Manifest as the app calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidHost;

namespace Java.IO
{
	public partial class File : Java.Lang.Object
	{
		public File(string path)
		{
			AbsolutePath = path;
		}

		public string AbsolutePath { get; }
	}
}

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string JobSchedulerService = "jobscheduler";

		public Java.IO.File FilesDir => new Java.IO.File(Device.DataDir);
		public Resources Resources => Resources.Instance;
		public AssetManager Assets => AssetManager.Instance;
		public PackageManager PackageManager => PackageManager.Instance;
		public string PackageName => PackageManager.Instance.Package;

		// Services of other parts of the host register themselves here by name.
		public static readonly Dictionary<string, Func<Context, object>> SystemServices = new Dictionary<string, Func<Context, object>>();

		public object GetSystemService(string name)
		{
			if (name == LayoutInflaterService)
				return Android.Views.LayoutInflater.From(this);
			return SystemServices.TryGetValue(name, out var make) ? make(this) : null;
		}

		public void StartActivity(Intent intent)
		{
			Device.StartFrom(intent);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public string GetString(int resId)
		{
			return Device.ResourceString(resId);
		}
	}

	public partial class ContextWrapper : Context
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000
	}

	public partial class Intent : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context context, Type type)
		{
			Component = type;
		}

		public string Action { get; set; }
		public string Type { get; set; }
		public Type Component { get; set; }
		public ActivityFlags Flags { get; set; }
		/// <summary>
		/// Always a fresh bundle, even when no extra was put, whereas Android's getExtras gives
		/// null for an intent without extras.
		/// </summary>
		public Bundle Extras => new Bundle(extras);

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		Intent Put(string name, object value)
		{
			extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable[] value) => Put(name, value);
		public Intent PutExtras(Bundle bundle)
		{
			foreach (var kv in bundle.values)
				extras[kv.Key] = kv.Value;
			return this;
		}

		public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value?.ToList());

		T Get<T>(string name, T fallback) => extras.TryGetValue(name, out var v) && v is T t ? t : fallback;

		public string GetStringExtra(string name) => Get<string>(name, null);
		public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);
		public IList<string> GetStringArrayListExtra(string name) => Get<List<string>>(name, null);
		public IParcelable GetParcelableExtra(string name) => Get<IParcelable>(name, null);
		public IParcelable[] GetParcelableArrayExtra(string name) => Get<IParcelable[]>(name, null);
	}

	public partial class IntentFilter : Java.Lang.Object
	{
		readonly string action;
		readonly List<string> dataTypes = new List<string>();

		public IntentFilter(string action)
		{
			this.action = action;
		}

		public void AddDataType(string type)
		{
			dataTypes.Add(type);
		}

		// An intent matches when it has the action and, if types are named, one of the types.
		public bool Matches(Intent intent)
		{
			return action == intent.Action && (dataTypes.Count == 0 || dataTypes.Contains(intent.Type));
		}
	}
}

namespace Android.OS
{
	public partial interface IParcelable
	{
	}

	public partial class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> values;

		internal Bundle(Dictionary<string, object> values)
		{
			this.values = new Dictionary<string, object>(values);
		}
	}

	public enum BuildVersionCodes
	{
		O = 26,
		P = 28,
		Tiramisu = 33
	}

	public static partial class Build
	{
		public static partial class VERSION
		{
			/// <summary>
			/// Fixed at API 33 in this stub, unlike a phone, which reports its own Android version.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Granted = 0,
		Denied = -1
	}

	public enum LaunchMode
	{
		SingleTop = 1,
		SingleTask = 2
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	public partial class PackageInfo : Java.Lang.Object
	{
		public int VersionCode;
	}

	// Reads the package and version from Properties/AndroidManifest.xml in the app's output folder.
	public partial class PackageManager : Java.Lang.Object
	{
		public const string FeatureNfc = "android.hardware.nfc";
		public const string FeatureCameraAutofocus = "android.hardware.camera.autofocus";

		internal static PackageManager instance;
		internal static PackageManager Instance => instance ??= new PackageManager();

		internal readonly string Package;
		readonly int versionCode;

		PackageManager()
		{
			var xml = XDocument.Load(Device.AppFile("Properties/AndroidManifest.xml"));
			XNamespace a = "http://schemas.android.com/apk/res/android";
			Package = (string)xml.Root.Attribute("package");
			versionCode = int.Parse((string)xml.Root.Attribute(a + "versionCode") ?? "1");
		}

		public bool HasSystemFeature(string name)
		{
			// Answers from a fixed list rather than the hardware: NFC, any camera feature and any
			// location feature are present, and every other feature is absent.
			return name == FeatureNfc || name.StartsWith("android.hardware.camera") || name.StartsWith("android.hardware.location");
		}

		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			// The package name and flags are ignored. The version code always comes from the
			// manifest read in the constructor, or 1 when the manifest has none.
			return new PackageInfo { VersionCode = versionCode };
		}
	}
}

namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();

		// Nothing draws it, but a missing drawable throws, as on a phone.
		public Android.Graphics.Drawables.Drawable GetDrawable(int id)
		{
			Device.ResourceFile("drawable", id);
			return new Android.Graphics.Drawables.Drawable();
		}
	}

	public partial class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();
	}
}

namespace Android.Provider
{
	public static partial class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
	}
}

namespace Android
{
	public static partial class Manifest
	{
		public static partial class Permission
		{
			public const string Camera = "android.permission.CAMERA";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}
