// Stand-in for Android.Graphics (Typeface from assets, Color, Rect, Format, Drawable) and Android.Util (DisplayMetrics, Log).
using System.IO;
using AndroidHost;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0
	}

	public enum Format
	{
		Rgba8888 = 1
	}

	public partial class Typeface : Java.Lang.Object
	{
		// A font file missing from the app's assets throws, as on a phone.
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			if (!File.Exists(Device.AppFile("Assets/" + path)))
				throw new Java.Lang.RuntimeException("Font asset not found " + path);
			return new Typeface();
		}
	}

	// Nothing draws, so a colour needs no channels.
	public partial struct Color
	{
		public Color(int r, int g, int b)
		{
		}
	}

	public partial class Rect : Java.Lang.Object
	{
		public int Top;
		public int Bottom;
	}
}

namespace Android.Graphics.Drawables
{
	public partial class Drawable : Java.Lang.Object
	{
	}
}

namespace Android.Util
{
	public partial class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels = Device.ScreenWidth;
		public float Density = 2f;
	}

	// Log lines go nowhere: the device prints only what a user would see.
	public static partial class Log
	{
		public static int Info(string tag, string msg) => 0;
		public static int Debug(string tag, string msg) => 0;
		public static int Error(string tag, string msg) => 0;
	}
}
