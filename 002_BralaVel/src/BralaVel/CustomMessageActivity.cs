/*
 * Shows a one-screen message whose title, body and button label come from the starting Intent's
 * "Title", "Message" and "ButtonText" extras, with fixed fallbacks when an extra is absent.
 * Pressing the button acts as Back. Because the activity keeps no history, leaving it removes it
 * from the back stack.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content.Res;
using Android.App;
using Android.Content;
using BralaVel;
using BralaVel.Resources;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.OS;
using com.bralavel.mobile.shared.AppSharedProperties.Sync;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using Android.Runtime;
using Android.Content.PM;
using Android.Text;
using com.bralavel.mobile.shared.AppSharedProperties.Common;

namespace BralaVel
{
    [Activity(Label = "Message"
        , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask
        , Icon = "@drawable/icon"
        , ScreenOrientation = ScreenOrientation.Portrait
        , NoHistory = true)]
    public class CustomMessageActivity : ActivityExtended
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Message);

            TextView title = FindViewById<TextView>(Resource.Id.title);
            TextView message = FindViewById<TextView>(Resource.Id.message);

            Button buttonOk = FindViewById<Button>(Resource.Id.buttonOk);

            
            // The fonts are loaded from the app's assets each time the screen is created. The
            // title and button use the regular weight and the body uses the light one.
            Typeface fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            Typeface fRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            title.SetTypeface(fRegular, TypefaceStyle.Normal);
            message.SetTypeface(fLite, TypefaceStyle.Normal);

            buttonOk.SetTypeface(fRegular, TypefaceStyle.Normal);
            buttonOk.Click += Button_Click;

            // GetStringExtra gives null for a missing extra, so the ?? fallback shows the literal
            // placeholder text; for example, with no "Title" extra the heading reads "Title".
            title.Text = this.Intent.GetStringExtra("Title") ?? "Title";
            message.Text = this.Intent.GetStringExtra("Message") ?? "Message";

            buttonOk.Text = this.Intent.GetStringExtra("ButtonText") ?? "OK";
            
        }

        public void Button_Click(object sender, EventArgs args)
        {
            // Routing the button through OnBackPressed closes this screen and returns to whatever
            // launched it.
            OnBackPressed();

        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
