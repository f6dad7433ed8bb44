/*
 * The login screen. A tap on Login validates the fields and then asks the server for an
 * authentication key on a background thread. A non-empty key is saved and starts the first-run
 * flow: the email is stored, services start after a delay, sync-down starts, and the app moves on
 * to the walkthrough or the load screen. An empty key or an exception shows a login-failed
 * message. The isButtonLocked field keeps taps from starting a second request while one is still
 * running.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using com.mobile.api;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppAnalytics;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.ui.navigation;
using Microsoft.AppCenter.Crashes;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    [Activity(LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustPan, Label = "BralaVel", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GetStartedLogin : ActivityExtended
    {
        /// <summary>
        /// Set on the first tap and cleared either on the empty-password path or in the worker
        /// thread's finally block. Taps that arrive in between are ignored.
        /// </summary>
        private bool isButtonLocked = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            OnCreateAction(bundle);
        }

        private void OnCreateAction(Bundle bundle)
        {
            SetContentView(Resource.Layout.LayoutGetStartedLogin);

            var fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            var fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

            FindViewById<Button>(Resource.Id.btnGetStarted).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<EditText>(Resource.Id.txtEmail).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<EditText>(Resource.Id.txtPassword).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.btnLogin).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.btnLogin).Click += ButtonLogin_Click;
        }

        #region Activity events

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        public override void OnWindowFocusChanged(Boolean hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
        }
        #endregion Activity events

        #region Events

        public void ButtonLogin_Click(object sender, System.EventArgs args)
        {
            if (isButtonLocked) return;
            isButtonLocked = true;
            // The progress bar is shown before validation. Each failure path hides it again
            // through the notification helpers.
            FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;
            var userId = FindViewById<EditText>(Resource.Id.txtEmail).Text.Replace(" ", "");
            var userPassword = FindViewById<EditText>(Resource.Id.txtPassword).Text;
            if (userPassword == string.Empty)
            {
                isButtonLocked = false;
                RunOnUiThread(() => { PasswordEmptyNotification(); });
                return;
            }
            new System.Threading.Thread(() =>
            {
                try
                {
                    // Guid.Empty from the server means the credentials were rejected without an
                    // exception being thrown.
                    var newID = ServerSync.Get.ClientAuthenticationKey(ServerSync._ApiKey, userId, userPassword);
                    if (newID != System.Guid.Empty)
                    {
                        ApplicationPreferences.AuthenticationKey = newID;
                        SavePreferences();
                        // InitServices runs only after a 10-second sleep on a separate thread, so
                        // the login flow carries on without waiting for it.
                        new Thread(() =>
                        {
                            Thread.Sleep(10000);
                            InterceptCustomLocalized.GlobalApplication.InitServices();
                        }).Start();
                        
                        // The last sync-up time is set to now before the background sync-down
                        // starts, which is called with a 15-second timeout.
                        JobContext.SetLastSyncUp( DateTime.UtcNow.alignWithServerUtc());
                        new System.Threading.Thread(() => { ServerSync.SyncDown(false, false, true, true, TimeSpan.FromSeconds(15)); }).Start();
                        SharedProperty.Set("IsFirstRun", true.ToString());
                        GoToLoadScreen();
                    }
                    else RunOnUiThread(() => { loginFailedNotification(); });
                }
                catch (System.Exception ee)
                {
                    // The messages for an invalid password and an empty email are expected user
                    // errors, so they are not sent to Crashes. Every exception, whatever its
                    // message, still shows the login-failed message.
                    if (ee?.Message.Contains("User password not valid") ?? false)
                    {
                    }
                    else if (ee?.Message.Contains("Parameter [userEmailId] cannot be empty") ?? false) { }
                    else
                    {
                        Crashes.TrackError(ee);
                    }
                    RunOnUiThread(() => { loginFailedNotification(); });
                }
                finally
                {
                    isButtonLocked = false;
                }
            }).Start();
        }

        private void loginFailedNotification()
        {
            RunOnUiThread(() =>
            {
                // The email text is read on the UI thread. The analytics event for the failed
                // login is then sent from its own thread, so the UI does not wait on it.
                var userEmail = FindViewById<EditText>(Resource.Id.txtEmail).Text;
                new System.Threading.Thread(() =>
                {
                    TrackEvents.LoginFailed(userEmail);
                }).Start();
                FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.LOGIN_FAILED);
            });
        }

        private void PasswordEmptyNotification()
        {
            RunOnUiThread(() =>
            {
                FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.PASSWORD_EMPTY);
            });
        }

        public void SavePreferences()
        {
            ApplicationPreferences.Email = FindViewById<EditText>(Resource.Id.txtEmail).Text.Replace(" ", "");
        }

        /// <summary>
        /// Shows the walkthrough only once. The preference returns the default "NULL" when the key
        /// has never been set, and it is then set so that later logins skip the walkthrough.
        /// Returns whether the walkthrough was started.
        /// </summary>
        public bool ShowWizard()
        {
            if (SharedProperty.GetValue("HasViewedWizard20141121b", "NULL") == "NULL")
            {
                SharedProperty.Set("HasViewedWizard20141121b", true.ToString());
                StartActivity(typeof(WalkthroughActivity));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Either branch finishes this activity. When the walkthrough is shown, InitLoadScreen is
        /// not started from here.
        /// </summary>
        public void GoToLoadScreen()
        {
            RunOnUiThread(() =>
            {
                if (ShowWizard())
                {
                    this.Finish();
                    return;
                }
                this.StartActivity(typeof(InitLoadScreen));
                this.Finish();
            });
        }
        #endregion Events
    }
}
