/*
 * A launcher screen that routes on every resume. A logged-in user goes to the QR scanner and the
 * screen finishes. Otherwise the login screen starts and this activity is not finished here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using SQLite;
using BralaVel.Resources.Classes;
using com.bralavel.mobile.shared.DataClasses;



using InterceptCustomLocalized;


namespace BralaVel
{
    [Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, Label = "BralaVel", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LaunchScreenActivity : AppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
		}



		/// <summary>
		/// Routing runs in OnResume rather than OnCreate, so returning to this screen repeats the
		/// check.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			MoveToNextScreen();
		}

		
		private void MoveToNextScreen()
		{

			if (com.bralavel.mobile.shared.AccountSettings.IsLoggedIn())
			{

				RunOnUiThread(() =>
				{
					StartActivity(typeof(QrScannerActivity));
					this.Finish();
				});
			}
			else
			{
				RunOnUiThread(() =>
				{
					StartActivity(typeof(GetStartedLogin));
				});
			}
		}








	}








}
