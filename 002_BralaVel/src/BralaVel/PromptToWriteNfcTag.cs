/*
 * Asks whether to encode an NFC tag, reusing the message layout with its second button made
 * visible. Yes opens PromptTagType and finishes this prompt; No acts as Back. The prompt also
 * finishes itself in OnPause and keeps no history, so it cannot be returned to once anything else
 * comes to the front.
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
using Android.Runtime;
using Android.Content.PM;

namespace BralaVel
{
    [Activity(
    Label = "Prompt"
    , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask
            , Icon = "@drawable/icon"
        , ScreenOrientation = ScreenOrientation.Portrait
        , NoHistory = true  )]
    public class PromptToWriteNfcTag : ActivityExtended
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Message);

            TextView title = FindViewById<TextView>(Resource.Id.title);
            TextView message = FindViewById<TextView>(Resource.Id.message);

            Button buttonOk = FindViewById<Button>(Resource.Id.buttonOk);
            Button buttonCancel = FindViewById<Button>(Resource.Id.buttonCancel);

            
            Typeface fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            Typeface fRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            title.SetTypeface(fRegular, TypefaceStyle.Normal);
            message.SetTypeface(fLite, TypefaceStyle.Normal);

            buttonOk.SetTypeface(fRegular, TypefaceStyle.Normal);
            buttonCancel.SetTypeface(fLite, TypefaceStyle.Normal);
            buttonOk.Click += Button_Click;
            buttonCancel.Click += Button_Cancel_Click;

            title.Text = "New Tag";

            message.Text = "Would you like to encode this NFC tag?";


            buttonOk.Text = "Yes";

            buttonCancel.Text = "No";
            buttonCancel.Visibility = ViewStates.Visible;
        }

        public void Button_Click(object sender, EventArgs args)
        {
            this.StartActivity(typeof(PromptTagType));
            // Finishing right after starting the next screen keeps the prompt out of the back
            // stack, so Back from PromptTagType does not land here.
            this.Finish();
        }
        
        public void Button_Cancel_Click(object sender, EventArgs args)
        {
            OnBackPressed();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Any pause, such as the screen turning off or another activity coming forward, ends
            // the prompt, so it is not shown again when the app returns.
            Finish();
        }
    }
}
