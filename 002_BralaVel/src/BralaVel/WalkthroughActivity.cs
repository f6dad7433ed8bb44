/*
 * Steps through onboarding slides held in three parallel static lists of titles, messages and
 * image resources, using a 1-based ScreenIndex into them. OnCreate inserts an NFC slide at
 * position 2 on devices with NFC. Each accepted click advances one slide and asks for camera
 * permission when leaving the permission slide. A click on the last slide calls GoToLoadScreen,
 * which opens the QR scanner if a sync has been recorded and the loading screen otherwise.
 */
using System;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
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
    [Activity(Label = "Walkthrough"
        , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask
        , Icon = "@drawable/icon"
        , ScreenOrientation = ScreenOrientation.Portrait
        , NoHistory = true)]
    public class WalkthroughActivity : ActivityExtended
    {
        /// <summary>
        /// ScreenIndex is 1-based: slide n shows entry n - 1 of each list.
        /// </summary>
        private int ScreenIndex = 1;
        /// <summary>
        /// Starts a second in the past, so the first click can never fall inside the 0.25 s
        /// debounce.
        /// </summary>
        private DateTime lastClick = DateTime.UtcNow.AddSeconds(-1);

        /// <summary>
        /// These static lists live for the whole process and are changed by OnCreate, so every
        /// index must stay aligned across Titles, Messages and Images.
        /// </summary>
        public static List<string> Titles = new List<string>() { "Use employee badges", "Clock people in", "Clock people out", "Change scan mode", "Camera Permission", "Use the dashboard" };
        public static List<string> Messages = new List<string>() { "Scan people into work with QR Codes and NFC tags.", "Green is for clocking in.", "Red is for clocking out.", "Tap to switch mode.", "Please approve the camera permission, for scanning QR Codes.", "Log into your web dashboard from a PC to add employees, print QR Codes and review timesheets." };
        /// <summary>
        /// A 0 entry means no image, and SetSlide hides the ImageView for it.
        /// </summary>
        public static List<int> Images = new List<int>() { Resource.Drawable.QR_Code, Resource.Drawable.arrow_up, Resource.Drawable.arrow_down, Resource.Drawable.TabletJoystick, 0, 0 };
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            HideNavBar();
            ExtendScreenIntoNotchArea();

            SetContentView(Resource.Layout.Walkthrough);

            Typeface fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            Typeface fRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            FindViewById<TextView>(Resource.Id.title).SetTypeface(fRegular, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.message).SetTypeface(fLite, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.buttonNext).SetTypeface(fRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.buttonNext).Click += Button_Click;

            // The Contains check stops a later OnCreate in the same process from inserting the NFC
            // slide twice into the static lists. Example: six slides become seven, and the
            // permission slide moves from 5 to 6.
            if (PackageManager.HasSystemFeature(PackageManager.FeatureNfc) && !Titles.Contains("NFC (Optional)"))
            {
                Titles.Insert(1, "NFC (Optional)");
                Messages.Insert(1, "Use NFC tags to scan staff in & out.");
                Images.Insert(1, Resource.Drawable.NFC);
            }

            SetSlide(ScreenIndex);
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

        public void Button_Click(object sender, EventArgs args)
        {
            // Clicks within 0.25 s of the previous accepted one are ignored, so a double tap can't
            // skip a slide.
            if (lastClick >= DateTime.UtcNow.AddSeconds(-.25))
                return;

            lastClick = DateTime.UtcNow;

            if (ScreenIndex < Titles.Count())
            {
                // This checks the slide being left, so the permission request fires as the user
                // moves past the camera slide, and the next slide is still shown.
                if (Titles[ScreenIndex - 1].Contains("Permission"))
                {
                    CameraHelper.RequestCameraPermission(this, FindViewById(Resource.Id.title));
                }

                ScreenIndex++;
                SetSlide(ScreenIndex);
            }
            else
            {
                // Reached only when ScreenIndex equals the slide count.
                GoToLoadScreen();
            }
        }

        private void SetSlide(int index)
        {
            FindViewById<TextView>(Resource.Id.title).Text = Titles[index - 1];
            FindViewById<TextView>(Resource.Id.message).Text = Messages[index - 1];
            if (Images[index - 1] > 0)
            {
                FindViewById<ImageView>(Resource.Id.image).SetImageResource(Images[index - 1]);
                FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Visible;
            } else
            {
                FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Gone;
            }
            // An empty title hides the title view instead of leaving a blank line.
            if (Titles[index - 1].Length == 0)
            {
                FindViewById<TextView>(Resource.Id.title).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.title).Visibility = ViewStates.Visible;
            }
            // On the last slide the button is relabelled. It is not changed back, since slides
            // only move forward.
            if (index == Titles.Count())
            {
                FindViewById<Button>(Resource.Id.buttonNext).Text = "Next";
            }

        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        private bool _isLoading = false;
        private bool isLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // The field is set in finally, so it records the requested state even if updating
                // the progress bar throws.
                try
                {
                    if (value == false)
                        RunOnUiThread(() =>
                        {
                            FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                        });
                    else
                        RunOnUiThread(() =>
                        {
                            FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
                        });
                }
                catch
                { }
                finally
                {
                    _isLoading = value;
                }
            }
        }

        public void GoToLoadScreen()
        {
            isLoading = true;


            // Any recorded sync later than the fixed cutoff counts as having synced before, so the
            // scanner opens directly. Otherwise the app goes through InitLoadScreen first.
            if (ApplicationPreferences.LastSuccessfullSync > new DateTime(2000, 01, 01))
            {
                this.StartActivity(typeof(QrScannerActivity));
                this.Finish();
            }

            else
            {
                this.StartActivity(typeof(InitLoadScreen));
                this.Finish();
            }
        }
    }
}
