using Android.App;
using Android.Graphics;
using Android.Views;

namespace BralaVel.Resources.Classes.AndroidActivity
{
	/// <summary>
	/// Full-screen windows do not shrink when the soft keyboard opens. This sizes the screen's
	/// content to the window's visible frame each time that frame changes.
	/// </summary>
	public class AndroidBug5497WorkaroundForXamarinAndroid
	{
		readonly View childOfContent;
		int usableHeightPrevious;

		/// <summary>
		/// Call after SetContentView.
		/// </summary>
		public static void assistActivity(Activity activity)
		{
			new AndroidBug5497WorkaroundForXamarinAndroid(activity);
		}

		AndroidBug5497WorkaroundForXamarinAndroid(Activity activity)
		{
			var content = activity.FindViewById<ViewGroup>(global::Android.Resource.Id.Content);
			childOfContent = content.GetChildAt(0);
			childOfContent.ViewTreeObserver.GlobalLayout += (sender, e) => PossiblyResizeChildOfContent();
		}

		void PossiblyResizeChildOfContent()
		{
			var usableHeightNow = ComputeUsableHeight();
			if (usableHeightNow == usableHeightPrevious)
				return;

			var usableHeightSansKeyboard = childOfContent.RootView.Height;
			var heightDifference = usableHeightSansKeyboard - usableHeightNow;
			// A difference over a quarter of the window is taken to be the keyboard.
			childOfContent.LayoutParameters.Height = heightDifference > usableHeightSansKeyboard / 4
				? usableHeightSansKeyboard - heightDifference
				: usableHeightSansKeyboard;
			childOfContent.RequestLayout();
			usableHeightPrevious = usableHeightNow;
		}

		int ComputeUsableHeight()
		{
			var r = new Rect();
			childOfContent.GetWindowVisibleDisplayFrame(r);
			return r.Bottom - r.Top;
		}
	}
}
