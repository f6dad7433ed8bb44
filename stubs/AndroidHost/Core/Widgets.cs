// Stand-in for Android.Widget (text views, buttons, lists with adapters, layouts, toasts) and Android.Text's text events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidHost;

namespace Android.Text
{
	public partial class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; }
	}

	public partial class AfterTextChangedEventArgs : EventArgs
	{
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public partial class Toast : Java.Lang.Object
	{
		string text;

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast { text = text };
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return new Toast { text = Device.ResourceString(resId) };
		}

		public void Show()
		{
			Device.Print("toast: " + text);
		}
	}

	public partial class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context)
		{
		}

		public Typeface Typeface { get; private set; }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

		public string Text
		{
			get => text;
			set
			{
				text = value ?? "";
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
				AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs());
			}
		}

		internal void SetTextQuietly(string value) => text = value;

		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
		public void SetTextColor(Color color)
		{
		}
	}

	public partial class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}

	public partial class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}
	}

	public partial class Switch : Button
	{
		public Switch(Context context) : base(context)
		{
		}

	}

	public partial class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

		public void SetImageResource(int resId) => Drawable = Context.Resources.GetDrawable(resId);
	}

	public partial class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
		}
	}

	public partial class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context)
		{
		}
	}

	public partial class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}
	}

	public partial class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}
	}

	public partial class FrameLayout : ViewGroup
	{
		public new partial class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}

		public FrameLayout(Context context) : base(context)
		{
		}

		internal override ViewGroup.LayoutParams Adopt(ViewGroup.LayoutParams lp)
		{
			return lp as LayoutParams ?? new LayoutParams(lp?.Width ?? ViewGroup.LayoutParams.MatchParent, lp?.Height ?? ViewGroup.LayoutParams.WrapContent);
		}
	}

	public partial class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context)
		{
		}
	}

	public abstract partial class BaseAdapter : Java.Lang.Object
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public partial class AdapterView : ViewGroup
	{
		public partial class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public AdapterView(Context context) : base(context)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool PerformItemClick(View view, int position, long id)
		{
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
			return ItemClick != null;
		}
	}

	// Header views, then one row per adapter item, stacked at a fixed row height from the list's top; no scrolling.
	public partial class ListView : AdapterView
	{
		public const int RowHeight = 150;
		internal readonly List<View> headers = new List<View>();
		BaseAdapter adapter;

		public ListView(Context context) : base(context)
		{
		}

		public int FirstVisiblePosition => 0;

		public BaseAdapter Adapter
		{
			get => adapter;
			set
			{
				if (adapter != null)
					adapter.Changed -= Fill;
				adapter = value;
				if (adapter != null)
					adapter.Changed += Fill;
				Fill();
			}
		}

		public void AddHeaderView(View v)
		{
			headers.Add(v);
			Fill();
		}

		internal bool IsHeader(View v) => headers.Contains(v);

		void Fill()
		{
			RemoveAllViews();
			foreach (var h in headers)
				AddView(h);
			for (var i = 0; adapter != null && i < adapter.Count; i++)
				AddView(adapter.GetView(i, null, this));
			for (var i = 0; i < children.Count; i++)
				children[i].Layout(0, i * RowHeight, Device.ScreenWidth, (i + 1) * RowHeight);
		}

		public int PointToPosition(int x, int y)
		{
			var p = FirstVisiblePosition + (y < 0 ? -1 : y / RowHeight);
			return y >= 0 && p < headers.Count + (adapter?.Count ?? 0) ? p : -1;
		}

		public long ItemIdAt(int position)
		{
			var i = position - headers.Count;
			return adapter != null && i >= 0 && i < adapter.Count ? adapter.GetItemId(i) : -1;
		}
	}
}
