// Stand-in for Android.Views: views, layout inflation from the app's layout XML, windows, touch and gestures, surfaces, animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidHost;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		AdjustResize = 0x10,
		AdjustPan = 0x20,
		AdjustNothing = 0x30
	}

	[Flags]
	public enum SystemUiFlags
	{
		Visible = 0,
		LowProfile = 1,
		HideNavigation = 2,
		Fullscreen = 4,
		LayoutStable = 0x100,
		LayoutHideNavigation = 0x200,
		LayoutFullscreen = 0x400,
		Immersive = 0x800,
		ImmersiveSticky = 0x1000
	}

	public enum StatusBarVisibility
	{
		Visible = 0,
		Hidden = 1
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		LayoutInScreen = 0x100,
		LayoutNoLimits = 0x200,
		Fullscreen = 0x400,
		ForceNotFullscreen = 0x800,
		TranslucentStatus = 0x4000000,
		TranslucentNavigation = 0x8000000,
		DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
	}

	public enum LayoutInDisplayCutoutMode
	{
		Default = 0,
		ShortEdges = 1,
		Never = 2,
		Always = 3
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	public partial interface IMenu
	{
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
	}

	public partial interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public partial class Display : Java.Lang.Object
	{
		public int Width => Device.ScreenWidth;
		public int Height => Device.ScreenHeight;

		public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = Width;
			outMetrics.HeightPixels = Height;
		}
	}

	public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
		{
		}

		public WindowManagerFlags Flags { get; set; }
		public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
	}

	// One window per activity: a decor view holding the content frame (the layout and any overlays added with AddContentView).
	public partial class Window : Java.Lang.Object, IWindowManager
	{
		internal readonly Android.Widget.FrameLayout Content;

		internal Window(Android.App.Activity activity)
		{
			DecorView = new Android.Widget.FrameLayout(activity);
			Content = new Android.Widget.FrameLayout(activity) { Id = Android.Resource.Id.Content };
			((ViewGroup)DecorView).AddView(Content);
			Attributes = new WindowManagerLayoutParams();
		}

		public View DecorView { get; }
		public WindowManagerLayoutParams Attributes { get; set; }
		public Display DefaultDisplay { get; } = new Display();

		public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
	}

	public partial class ViewTreeObserver : Java.Lang.Object
	{
		public event EventHandler GlobalLayout;

		internal void RaiseGlobalLayout()
		{
			GlobalLayout?.Invoke(this, EventArgs.Empty);
		}
	}

	public partial class View : Java.Lang.Object
	{
		public partial interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public partial class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		ViewTreeObserver observer;
		internal bool focused;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public ViewGroup Parent { get; internal set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public StatusBarVisibility SystemUiVisibility { get; set; }
		public int Left { get; private set; }
		public int Top { get; internal set; }
		public int Right { get; private set; } = Device.ScreenWidth;
		public int Bottom { get; internal set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int PaddingBottom { get; private set; }
		public Drawable Background { get; private set; }
		public Android.Views.Animations.Animation Animation { get; private set; }
		public bool IsFocused => focused;

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public View RootView
		{
			get
			{
				var v = this;
				while (v.Parent != null)
					v = v.Parent;
				return v;
			}
		}

		public ViewTreeObserver ViewTreeObserver => RootView == this ? observer ??= new ViewTreeObserver() : RootView.ViewTreeObserver;

		// Shown when it and every parent are visible.
		internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

		public float GetX() => Left;
		public float GetY() => Top;

		public void Layout(int l, int t, int r, int b)
		{
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
		}

		public void RequestLayout()
		{
		}

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingBottom = bottom;
		}

		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public void SetBackgroundColor(Color c)
		{
		}

		public void GetWindowVisibleDisplayFrame(Rect outRect)
		{
			outRect.Set(0, 0, Device.ScreenWidth, Device.ScreenHeight);
		}

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public virtual View FindViewById(int id)
		{
			return id == Id ? this : null;
		}

		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		public bool RequestFocus()
		{
			if (!focused)
			{
				if (RootView is ViewGroup root)
					foreach (var other in root.All().Where(v => v.focused && v != this))
						other.SetFocused(false);
				SetFocused(true);
			}
			return true;
		}

		void SetFocused(bool value)
		{
			if (focused == value)
				return;
			focused = value;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
		}

		public void StartAnimation(Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			animation.Run();
		}

		public void ClearAnimation()
		{
			Animation = null;
		}
	}

	public partial class ViewGroup : View
	{
		public partial class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		internal readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public int ChildCount => children.Count;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		internal virtual LayoutParams Adopt(LayoutParams lp) => lp ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

		public void AddView(View child) => AddView(child, child.LayoutParameters);

		public void AddView(View child, LayoutParams lp)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.LayoutParameters = Adopt(lp);
			child.Parent = this;
			children.Add(child);
			if (child is SurfaceView || child is ViewGroup g && g.All().Any(v => v is SurfaceView))
				Device.Post(() => Device.SyncSurfaces(Device.TopActivity));
		}

		public void RemoveView(View child)
		{
			if (children.Remove(child))
				child.Parent = null;
		}

		public void RemoveViewInLayout(View child) => RemoveView(child);

		public void RemoveAllViews()
		{
			foreach (var c in children.ToList())
				RemoveView(c);
		}

		public void RemoveAllViewsInLayout() => RemoveAllViews();

		public override View FindViewById(int id)
		{
			if (id == Id)
				return this;
			foreach (var c in children)
			{
				var found = c.FindViewById(id);
				if (found != null)
					return found;
			}
			return null;
		}

		// This view and every view below it.
		internal IEnumerable<View> All()
		{
			yield return this;
			foreach (var c in children.ToList())
			{
				if (c is ViewGroup g)
					foreach (var v in g.All())
						yield return v;
				else
					yield return c;
			}
		}

	}

	public partial class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		LayoutInflater(Context context)
		{
			this.context = context;
		}

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var xml = XDocument.Load(Device.ResourceFile("layout", resource));
			var view = Build(xml.Root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

		// Each element becomes the view class of its name, with its id, text and visibility.
		View Build(XElement e)
		{
			var name = e.Name.LocalName;
			var type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views") && typeof(View).IsAssignableFrom(t))
				?? throw new InflateException("Binary XML file: Error inflating class " + name);
			var view = (View)Activator.CreateInstance(type, context);
			var id = (string)e.Attribute(A + "id");
			if (id != null)
				view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
			var text = (string)e.Attribute(A + "text");
			if (text != null && view is Android.Widget.TextView tv)
				tv.SetTextQuietly(text.StartsWith("@string/") ? Device.ResourceString(Device.ResourceId("String", text.Substring(8))) : text);
			switch ((string)e.Attribute(A + "visibility"))
			{
				case "invisible":
					view.Visibility = ViewStates.Invisible;
					break;
				case "gone":
					view.Visibility = ViewStates.Gone;
					break;
			}
			foreach (var child in e.Elements())
			{
				if (view is not ViewGroup group)
					throw new InflateException(name + " cannot hold child views");
				group.AddView(Build(child));
			}
			return view;
		}
	}

	public partial class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message)
		{
		}
	}

	public partial class MotionEvent : Java.Lang.Object
	{
		float x, y;

		public MotionEventActions Action { get; private set; }
		public long EventTime { get; private set; }
		public float RawX => x;
		public float GetX() => x;
		public float GetY() => y;

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent { EventTime = eventTime, Action = action, x = x, y = y };
		}
	}

	public partial class GestureDetector : Java.Lang.Object
	{
		public partial interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			bool OnSingleTapUp(MotionEvent e);
		}

		public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}

		const int TouchSlop = 16;
		const int MinFlingVelocity = 50;
		readonly IOnGestureListener listener;
		MotionEvent down;

		public GestureDetector(Context context, IOnGestureListener listener)
		{
			this.listener = listener;
		}

		public GestureDetector(IOnGestureListener listener)
		{
			this.listener = listener;
		}

		// A down, then an up: a tap when it stayed in place, a fling when it moved fast enough.
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					down = e;
					return listener.OnDown(e);
				case MotionEventActions.Up:
					if (down == null)
						return false;
					var first = down;
					down = null;
					float dx = e.GetX() - first.GetX(), dy = e.GetY() - first.GetY();
					if (Math.Abs(dx) <= TouchSlop && Math.Abs(dy) <= TouchSlop)
						return listener.OnSingleTapUp(e);
					var seconds = Math.Max(1, e.EventTime - first.EventTime) / 1000f;
					float vx = dx / seconds, vy = dy / seconds;
					if (Math.Abs(vx) > MinFlingVelocity || Math.Abs(vy) > MinFlingVelocity)
						return listener.OnFling(first, e, vx, vy);
					return false;
			}
			return false;
		}
	}

	public enum SurfaceType
	{
		Normal = 0,
		PushBuffers = 3
	}

	public partial interface ISurfaceHolderCallback
	{
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}

	public partial interface ISurfaceHolder
	{
		void AddCallback(ISurfaceHolderCallback callback);
		void SetType(SurfaceType type);
	}

	public partial class SurfaceView : View
	{
		internal partial class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			internal readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
			internal bool created;

			public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);
			public void SetType(SurfaceType type)
			{
			}
		}

		readonly SurfaceHolder holder = new SurfaceHolder();

		public SurfaceView(Context context) : base(context)
		{
		}

		public ISurfaceHolder Holder => holder;

		// The device creates the surface once the view is shown in a resumed activity, and destroys it when the activity pauses.
		internal void SetSurface(bool create)
		{
			if (holder.created == create)
				return;
			holder.created = create;
			foreach (var cb in holder.callbacks.ToList())
			{
				if (create)
				{
					cb.SurfaceCreated(holder);
					cb.SurfaceChanged(holder, Format.Rgba8888, Device.ScreenWidth, Device.ScreenHeight);
				}
				else
					cb.SurfaceDestroyed(holder);
			}
		}
	}
}

namespace Android.Views.Animations
{
	public abstract partial class Animation : Java.Lang.Object
	{
		public partial interface IAnimationListener
		{
			void OnAnimationStart(Animation animation);
			void OnAnimationEnd(Animation animation);
			void OnAnimationRepeat(Animation animation);
		}

		IAnimationListener listener;

		public long Duration { get; set; }

		public void SetAnimationListener(IAnimationListener listener) => this.listener = listener;

		// Runs at once: start, then end.
		internal void Run()
		{
			listener?.OnAnimationStart(this);
			listener?.OnAnimationEnd(this);
		}
	}

	public partial class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
		}
	}
}

namespace Android
{
	public static partial class Resource
	{
		public static partial class Id
		{
			public const int Content = 0x01020002;
		}
	}
}
