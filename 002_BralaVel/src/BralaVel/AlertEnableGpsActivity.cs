/*
 * A blocking prompt that asks the user to turn on location. Its one button opens the system
 * location settings. Each time the activity resumes, for example on return from those settings, it
 * closes itself if Gps.IsEnabled() now reports true. If GPS is still off, the prompt stays.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared;
using System;
using com.bralavel.mobile.shared.ui.navigation;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.Locations;

namespace BralaVel
{
    [Activity(Label = "Enable GPS", LaunchMode = LaunchMode.SingleTask, Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class AlertEnableGpsActivity : ActivityExtended
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LayoutGpsMessage);
            
            var textViewTitle = FindViewById<TextView>(Resource.Id.textViewTitle);
            var textViewMessage = FindViewById<TextView>(Resource.Id.textViewMessage);
            var btnGotIt = FindViewById<Button>(Resource.Id.btnGotIt);

            var fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            var fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            textViewTitle.SetTypeface(fontRegular, TypefaceStyle.Normal);
            textViewMessage.SetTypeface(fontLight, TypefaceStyle.Normal);
            btnGotIt.SetTypeface(fontRegular, TypefaceStyle.Normal);

            btnGotIt.Click += ButtonGpsSettings_Click;
        }

        /// <summary>
        /// Opens Android's location source settings page. No result is read back from it; the check
        /// happens in OnResume.
        /// </summary>
        public void ButtonGpsSettings_Click(object sender, EventArgs args)
        {
            var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            StartActivity(intent);
        }
        protected override void OnResume()
        {
            base.OnResume();

            // This runs on every resume, including the first one, so the prompt closes at once if
            // GPS is already on when it opens. base.OnBackPressed is called directly, skipping any
            // override in a subclass.
            if (Gps.IsEnabled()) RunOnUiThread(() => { base.OnBackPressed(); });
        }
    }
}
