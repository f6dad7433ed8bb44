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

	public enum SoftInput
	{
		AdjustResize = 0x10,
		AdjustPan = 0x20
	}

	[Flags]
	public enum SystemUiFlags
	{
		HideNavigation = 2,
		Fullscreen = 4,
		ImmersiveSticky = 0x1000
	}

	public enum StatusBarVisibility
	{
	}

	public enum LayoutInDisplayCutoutMode
	{
		ShortEdges = 1
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2
	}

	public partial interface IMenu
	{
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
	}

	public partial class Display : Java.Lang.Object
	{
		public int Width => Device.ScreenWidth;

		/// <summary>
		/// Only WidthPixels is filled in this stub; Android's GetMetrics also fills the height,
		/// density and the other metric fields.
		/// </summary>
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = Width;
		}
	}

	public partial class WindowManagerLayoutParams : Java.Lang.Object
	{
		public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
	}

	// One window per activity: a decor view holding the content frame (the layout and any overlays added with AddContentView).
	// It is also the activity's window manager, for its display.
	public partial class Window : Java.Lang.Object
	{
		internal readonly Android.Widget.FrameLayout Content;

		internal Window(Android.App.Activity activity)
		{
			var decor = new Android.Widget.FrameLayout(activity);
			Content = new Android.Widget.FrameLayout(activity) { Id = Android.Resource.Id.Content };
			decor.AddView(Content);
			DecorView = decor;
		}

		public View DecorView { get; }
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
		public Display DefaultDisplay { get; } = new Display();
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
		internal ViewGroup Parent;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public StatusBarVisibility SystemUiVisibility { get; set; }
		int left, right = Device.ScreenWidth;
		public int Top { get; private set; }
		public int Bottom { get; private set; }
		public int Width => right - left;
		public int Height => Bottom - Top;
		public bool IsFocused { get; private set; }

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public View RootView => Parent == null ? this : Parent.RootView;

		public ViewTreeObserver ViewTreeObserver => RootView == this ? observer ??= new ViewTreeObserver() : RootView.ViewTreeObserver;

		// Shown when it and every parent are visible.
		internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

		public float GetY() => Top;

		public void Layout(int l, int t, int r, int b)
		{
			left = l;
			Top = t;
			right = r;
			Bottom = b;
		}

		/// <summary>
		/// Does nothing in this stub, so no layout pass follows and GlobalLayout is not raised by
		/// it; on Android it schedules a new layout of the tree.
		/// </summary>
		public void RequestLayout()
		{
		}

		/// <summary>
		/// Padding is ignored in this stub, unlike Android, which applies it to the view's content
		/// area.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom)
		{
		}

		public void SetBackgroundDrawable(Drawable d)
		{
		}

		/// <summary>
		/// The colour is ignored in this stub; on Android it replaces the view's background.
		/// </summary>
		public void SetBackgroundColor(Color c)
		{
		}

		/// <summary>
		/// Only Top and Bottom are set, to the full screen height, and Left and Right are left as
		/// they were; Android fills the whole rectangle and leaves out the area covered by system
		/// bars or the soft keyboard.
		/// </summary>
		public void GetWindowVisibleDisplayFrame(Rect outRect)
		{
			outRect.Top = 0;
			outRect.Bottom = Device.ScreenHeight;
		}

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public virtual View FindViewById(int id)
		{
			return id == Id ? this : null;
		}

		// This view and every view below it.
		internal virtual IEnumerable<View> All()
		{
			yield return this;
		}

		internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

		internal void RequestFocus()
		{
			if (IsFocused)
				return;
			foreach (var other in RootView.All().Where(v => v.IsFocused))
				other.SetFocused(false);
			SetFocused(true);
		}

		void SetFocused(bool value)
		{
			IsFocused = value;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
		}

		// Animations run at once: start, then end.
		public void StartAnimation(Android.Views.Animations.Animation animation) => animation.Run();

		public void ClearAnimation()
		{
		}
	}

	public partial class ViewGroup : View
	{
		public partial class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			/// <summary>
			/// The width argument is ignored in this stub, unlike Android, which keeps it as the
			/// Width field.
			/// </summary>
			public LayoutParams(int width, int height)
			{
				Height = height;
			}

			public int Height { get; set; }
		}

		internal readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public void AddView(View child) => AddView(child, child.LayoutParameters);

		public void AddView(View child, LayoutParams lp)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.LayoutParameters = lp ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			child.Parent = this;
			children.Add(child);
			if (child.All().OfType<SurfaceView>().Any())
				Device.Post(() => Device.SyncSurfaces(Device.TopActivity));
		}

		public void RemoveView(View child)
		{
			if (children.Remove(child))
				child.Parent = null;
		}

		public void RemoveViewInLayout(View child) => RemoveView(child);

		public void RemoveAllViewsInLayout()
		{
			foreach (var c in children.ToList())
				RemoveView(c);
		}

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

		internal override IEnumerable<View> All()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var v in c.All())
					yield return v;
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
			// Only the android id, text and visibility attributes are read, and a root given with
			// attachToRoot false adds no layout parameters; Android applies every attribute and
			// takes layout parameters from that root.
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
		readonly float x, y;

		internal MotionEvent(long eventTime, MotionEventActions action, float x, float y)
		{
			EventTime = eventTime;
			Action = action;
			this.x = x;
			this.y = y;
		}

		public MotionEventActions Action { get; }
		internal long EventTime { get; }
		/// <summary>
		/// RawX gives the same value as GetX here; on Android, RawX is measured on the screen and
		/// GetX within the view.
		/// </summary>
		public float RawX => x;
		public float GetX() => x;
		public float GetY() => y;
	}

	public partial class GestureDetector : Java.Lang.Object
	{
		public partial class SimpleOnGestureListener : Java.Lang.Object
		{
			public virtual bool OnDown(MotionEvent e) => false;
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}

		/// <summary>
		/// A fixed slop in pixels; Android derives the slop and the minimum fling velocity from the
		/// display density.
		/// </summary>
		const int TouchSlop = 16;
		const int MinFlingVelocity = 50;
		readonly SimpleOnGestureListener listener;
		MotionEvent down;

		public GestureDetector(Context context, SimpleOnGestureListener listener)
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
					// The speed comes only from the down and up events, with the time taken as at
					// least 1 ms; for example, 300 px in 200 ms is 1500 px/s. Android measures
					// fling velocity from all the move events and also detects scrolls, long
					// presses and double taps, which this stub never reports.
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
		class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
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
		}

		IAnimationListener listener;

		public long Duration { get; set; }

		public void SetAnimationListener(IAnimationListener listener) => this.listener = listener;

		internal void Run()
		{
			listener?.OnAnimationStart(this);
			listener?.OnAnimationEnd(this);
		}
	}

	public partial class TranslateAnimation : Animation
	{
		/// <summary>
		/// The deltas are ignored in this stub, so nothing moves; Android animates the view between
		/// them over Duration.
		/// </summary>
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
