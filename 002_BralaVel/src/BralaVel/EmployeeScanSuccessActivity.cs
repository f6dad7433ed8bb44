/*
 * Shows a single result message after a clock-in or clock-out and lets the user dismiss it.
 * OnCreate reads the message and return flags from the starting intent's string extras, applies
 * the fonts and wires the OK button to back navigation. Either colour method can then be called,
 * from any thread, to restyle the screen for success or failure. The screen finishes itself
 * whenever it is paused.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    /// <summary>
    /// NoHistory keeps this screen off the back stack once the user leaves it, and SingleTop reuses
    /// an instance already on top instead of stacking a second one.
    /// </summary>
    [Activity(Label = "Clock In / Clock Out Successful", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, NoHistory = true)]
    public class EmployeeScanSuccessActivity : ActivityExtended
    {
        public bool ReturnToScanner = true;
        public string ReturnToScannerWithJobGuid = "";

        public bool ReturnToJobInstanceFromScanner = false;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.EmployeeScanSuccess);

            Typeface font = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            Typeface fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            FindViewById<TextView>(Resource.Id.superTitle).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.title).SetTypeface(font, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.okButton).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.okButton).Click += ButtonBack_Click;

            // If the "Message" extra is missing, the title shows "Error".
            string message = Intent.GetStringExtra("Message") ?? "Error";
            // bool.Parse accepts only "true" or "false" (case-insensitive) and throws on any other
            // text; an absent extra gives true.
            ReturnToScanner = Intent.GetStringExtra("ReturnToScanner") != null ? bool.Parse(Intent.GetStringExtra("ReturnToScanner")) : true;
            ReturnToScannerWithJobGuid = Intent.GetStringExtra("ReturnToScannerWithJobGuid") ?? "";
            // This reads the "ReturnToJobInstance" key, and an absent key sets the field to true.
            ReturnToJobInstanceFromScanner = Intent.GetStringExtra("ReturnToJobInstance") != null ? bool.Parse(Intent.GetStringExtra("ReturnToJobInstance")) : true;

            FindViewById<TextView>(Resource.Id.title).Text = message;
            // The super title is hidden here, but the colour methods below still restyle it.
            FindViewById<TextView>(Resource.Id.superTitle).Visibility = ViewStates.Gone;
            FindViewById<Button>(Resource.Id.okButton).Text = "OK";
           

        }

        public void setTextColorGreen()
        {
            // Marshals onto the UI thread, so callers on background threads can change the views.
            this.RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.superTitle).SetTextColor(new Color(35, 142, 71));
                FindViewById<TextView>(Resource.Id.title).SetTextColor(new Color(35, 142, 71));
                FindViewById<Button>(Resource.Id.okButton).SetTextColor(new Color(35, 142, 71));
                FindViewById<Button>(Resource.Id.okButton).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.btnSuccessBorder));
            });
        }

        public void setTextColorRed()
        {
            this.RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.superTitle).SetTextColor(new Color(195, 70, 70));
                FindViewById<TextView>(Resource.Id.title).SetTextColor(new Color(195, 70, 70));
                FindViewById<Button>(Resource.Id.okButton).SetTextColor(new Color(195, 70, 70));
                FindViewById<Button>(Resource.Id.okButton).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.btnErrorBorder));
            });
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Finishing on pause means any navigation away, such as pressing Home, closes this
            // screen rather than leaving it to resume later.
            Finish();
        }
		
		protected override void OnResume()
        {
			base.OnResume();
		}

        /// <summary>
        /// OK behaves exactly like the hardware back key.
        /// </summary>
        public void ButtonBack_Click(object sender, EventArgs args)
        {
            OnBackPressed();
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

    }
}
