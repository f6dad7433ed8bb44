// Stand-in for Android.Widget (text views, buttons, lists with adapters, layouts, toasts) and Android.Text's text events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidHost;

namespace Android.Text
{
	public partial class AfterTextChangedEventArgs : EventArgs
	{
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Long = 1
	}

	public partial class Toast : Java.Lang.Object
	{
		string text;

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast { text = text };
		}

		/// <summary>
		/// Nothing appears on screen in this stub; the text is printed as a device line, and the
		/// context and length are ignored.
		/// </summary>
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

		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

		public string Text
		{
			get => text;
			set
			{
				text = value ?? "";
				AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs());
			}
		}

		internal void SetTextQuietly(string value) => text = value;

		/// <summary>
		/// The typeface and colour setters ignore their arguments in this stub; Android changes how
		/// the text is drawn.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style)
		{
		}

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

	public partial class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		// Nothing draws the image, but a missing drawable throws, as on a phone.
		public void SetImageResource(int resId) => Context.Resources.GetDrawable(resId);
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
		public FrameLayout(Context context) : base(context)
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
			public ItemClickEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		public AdapterView(Context context) : base(context)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
	}

	// Header views, then one row per adapter item, stacked at a fixed row height from the list's top; no scrolling.
	public partial class ListView : AdapterView
	{
		public const int RowHeight = 150;
		readonly List<View> headers = new List<View>();
		BaseAdapter adapter;

		public ListView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Always 0 because this stub never scrolls; on Android it follows the scroll position.
		/// </summary>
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
			RemoveAllViewsInLayout();
			foreach (var h in headers)
				AddView(h);
			for (var i = 0; adapter != null && i < adapter.Count; i++)
				AddView(adapter.GetView(i, null, this));
			for (var i = 0; i < children.Count; i++)
				children[i].Layout(0, i * RowHeight, Device.ScreenWidth, (i + 1) * RowHeight);
		}

		/// <summary>
		/// Rows are counted at RowHeight from y; Android tests the children's actual bounds.
		/// </summary>
		public int PointToPosition(int x, int y)
		{
			var p = FirstVisiblePosition + (y < 0 ? -1 : y / RowHeight);
			return y >= 0 && p < headers.Count + (adapter?.Count ?? 0) ? p : -1;
		}
	}
}
