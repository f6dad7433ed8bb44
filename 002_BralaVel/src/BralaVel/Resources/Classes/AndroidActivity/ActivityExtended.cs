using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using InterceptCustomLocalized;

namespace BralaVel.Resources.Classes.AndroidActivity
{
	/// <summary>
	/// Base of the app's screens. Tells the application of every resume and pause before the
	/// screen's own code runs, so it can keep the history of screens shown.
	/// </summary>
	public class ActivityExtended : AppCompatActivity
	{
		protected override void OnResume()
		{
			base.OnResume();
			((GlobalApplication)Application).OnActivityResumed(GetType().ToString());
		}

		protected override void OnPause()
		{
			base.OnPause();
			((GlobalApplication)Application).OnActivityPaused(GetType().ToString());
		}

		/// <summary>
		/// The type name of the screen resumed before this one, or "" when there is none.
		/// </summary>
		public string TypeOfPreviousActivity()
		{
			return ((GlobalApplication)Application).TypeOfPreviousActivity();
		}

		public void HideNavBar()
		{
			Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky);
		}

		/// <summary>
		/// Lets the content use the area beside a display cutout (Android 9 and later).
		/// </summary>
		public void ExtendScreenIntoNotchArea()
		{
			if (Build.VERSION.SdkInt < BuildVersionCodes.P)
				return;

			var attributes = Window.Attributes;
			attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
			Window.Attributes = attributes;
		}
	}
}
