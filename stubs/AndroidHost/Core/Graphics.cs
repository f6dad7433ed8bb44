// Stand-in for Android.Graphics (Typeface from assets, Color, Rect, Format, Drawable) and Android.Util (DisplayMetrics, Log).
using System;
using System.IO;
using AndroidHost;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2
	}

	public enum Format
	{
		Rgba8888 = 1
	}

	public partial class Typeface : Java.Lang.Object
	{
		public string Path { get; private set; }

		// A font file missing from the app's assets throws, as on a phone.
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			if (!File.Exists(Device.AppFile("Assets/" + path)))
				throw new Java.Lang.RuntimeException("Font asset not found " + path);
			return new Typeface { Path = path };
		}
	}

	public partial struct Color
	{
		public Color(int r, int g, int b) : this(r, g, b, 255)
		{
		}

		public Color(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public byte A { get; }

		public static Color White => new Color(255, 255, 255);
		public static Color Black => new Color(0, 0, 0);
	}

	public partial class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Set(left, top, right, bottom);
		}

		public void Set(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
	}
}

namespace Android.Graphics.Drawables
{
	public partial class Drawable : Java.Lang.Object
	{
		internal Drawable(string file)
		{
			File = file;
		}

		public string File { get; }
	}
}

namespace Android.Util
{
	public enum DisplayMetricsDensity
	{
		Low = 120,
		Default = 160,
		Medium = 160,
		High = 240,
		Xhigh = 320
	}

	public partial class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels = Device.ScreenWidth;
		public int HeightPixels = Device.ScreenHeight;
		public float Density = 2f;
		public float Xdpi = 320f;
	}

	// Log lines go nowhere: the device prints only what a user would see.
	public static partial class Log
	{
		public static int Info(string tag, string msg) => 0;
		public static int Debug(string tag, string msg) => 0;
		public static int Error(string tag, string msg) => 0;
	}
}
