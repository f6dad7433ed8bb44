/*
 * Shows a sync progress screen, reusing the message layout with its button hidden, and polls every
 * 250 ms from a timer until it can hand over to the QR scanner. Each tick first checks a 10-second
 * timeout counted from the last OnResume, then runs CheckScreenState on the UI thread. There, a
 * successful sync within the last 15 minutes moves on, and otherwise the shared sync console text
 * is shown. Next closes the timer and finishes this screen, and OnPause does the same, so leaving
 * the screen also stops the timer.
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
using System.Threading;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.OS;
using com.bralavel.mobile.shared.AppSharedProperties.Sync;
using AppSharedProperties = com.bralavel.mobile.shared.AppSharedProperties;
using com.bralavel.mobile.shared;
using Android.Runtime;
using Android.Content.PM;
using static Android.Views.View;

namespace BralaVel
{
    [Activity(
    LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask,
    Label = "Loading",
    MainLauncher = false,
    Icon = "@drawable/icon",
    ScreenOrientation = ScreenOrientation.Portrait)]
    public class InitLoadScreen : ActivityExtended
    {

        /// <summary>
        /// Elapsed fires on a thread-pool thread, not the UI thread, which is why its handler
        /// routes UI work through CheckScreenState's RunOnUiThread.
        /// </summary>
        System.Timers.Timer MainLoopTimer;
        /// <summary>
        /// Marks the start of the current visible period. The timeout in
        /// OnMainLoopTimerElapsedEvent is counted from here, so each resume restarts the 10
        /// seconds.
        /// </summary>
        DateTime resumedAtUtc;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            HideNavBar();
            ExtendScreenIntoNotchArea();
            CheckScreenState();

            SetContentView(Resource.Layout.Message);
            
            Typeface fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            Typeface fRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            FindViewById<TextView>(Resource.Id.title).SetTypeface(fRegular, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.message).SetTypeface(fLite, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.buttonOk).SetTypeface(fRegular, TypefaceStyle.Normal);

            FindViewById<Button>(Resource.Id.buttonOk).Visibility = ViewStates.Gone;

            FindViewById<TextView>(Resource.Id.title).Text = "Sync";
            FindViewById<TextView>(Resource.Id.message).Text = "Loading";

            MainLoopTimer = new System.Timers.Timer(250);
            MainLoopTimer.Elapsed += OnMainLoopTimerElapsedEvent;
            MainLoopTimer.Enabled = true;
        }
        protected override void OnResume()
        {
            base.OnResume();

            resumedAtUtc = DateTime.UtcNow;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Leaving this screen in any way ends it, so coming back later starts a new load
            // screen; its timer stops with it.
            if (MainLoopTimer != null) MainLoopTimer.Close();
            Finish();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                HideNavBar();
                ExtendScreenIntoNotchArea();
            }
        }

        private void Next()
        {

            // Close Loop
            if (MainLoopTimer != null) MainLoopTimer.Close();

            this.StartActivity(typeof(QrScannerActivity));
            this.Finish();

        }

        private void CheckScreenState()
        {
            RunOnUiThread(() =>
            {
                // Work happens only while the window has focus, so a screen covered by a dialog or
                // another window is neither advanced nor updated.
                if (this.HasWindowFocus)
                {
                    // Example: a sync recorded 10 minutes ago is later than now minus 15 minutes,
                    // so the scanner opens at once; one from 20 minutes ago keeps this screen
                    // waiting.
                    if (ApplicationPreferences.LastSuccessfullSync > DateTime.UtcNow.AddMinutes(-15))
                    {
                        Next();
                    }
                    else
                    {
                        if (FindViewById<TextView>(Resource.Id.message) != null)
                        {
                            string message = AppSharedProperties.Sync.SyncProperties.Get.ConsoleOutput();

                            RunOnUiThread(() =>
                            {
                                // An empty console output keeps the default "Loading" text rather
                                // than blanking the message.
                                FindViewById<TextView>(Resource.Id.message).Text = message.Length > 0 ? message : "Loading";
                            });
                        }
                        else
                        {
                            Next();
                        }
                    }
                }
            });
        }

        public void OnMainLoopTimerElapsedEvent(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            // Example: resumed at time t, the first tick after t plus 10 s finds resumedAtUtc
            // older than now minus 10 s and moves on even without a recent sync.
            if (resumedAtUtc < DateTime.UtcNow.AddSeconds(-10)) // 10 second timeout.
                Next();

            CheckScreenState();
        }
    }
}
