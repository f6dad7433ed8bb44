/*
 * A screen for creating a new task from a name and a description. The Save handler reads both
 * fields and hands them, with account, user and time values, to
 * JobInstance.AddNewTaskWithNewParentContext, which reports back through OnNewTaskSucceeded or
 * OnNewTaskFailed. On success the new job instance screen opens, a background thread pushes the
 * new records to the server, and this activity finishes. On failure the error is logged when
 * present and a message is shown, while the form stays open.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.mobile.api;
using com.bralavel.mobile.shared;
using System;
using System.Threading;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.ui.navigation;
using Microsoft.AppCenter.Crashes;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    [Activity(LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustResize, Label = "Add new task", MainLauncher = false, Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class AddNewJob : ActivityExtended
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LayoutAddNewTask);

            SetFonts();

            FindViewById<Button>(Resource.Id.btnSave).Click += ButtonSave_Click;
            FindViewById<Button>(Resource.Id.btnCancel).Click += ButtonCancel_Click;
        }

        private void SetFonts()
        {
            var fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            var fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");
            FindViewById<TextView>(Resource.Id.textViewSectionTitle).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.textViewThankyou).SetTypeface(fontLight, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.textViewClickNext).SetTypeface(fontLight, TypefaceStyle.Normal);
            FindViewById<EditText>(Resource.Id.editTextName).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<EditText>(Resource.Id.editTextDescription).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.btnSave).SetTypeface(fontRegular, TypefaceStyle.Normal);
            FindViewById<Button>(Resource.Id.btnCancel).SetTypeface(fontLight, TypefaceStyle.Normal);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }


        /// <summary>
        /// Callback for a successful add. The job screen is opened before this activity finishes,
        /// and the server upload runs on its own thread so it does not hold up either step.
        /// </summary>
        public void OnNewTaskSucceeded(Guid taskId)
        {
            SelectedJobInstanceUIHelper.ShowJobInstanceScreen(RunOnUiThread, this, taskId);
            new System.Threading.Thread(() =>
            {
                // The key is read inside the thread, so the value current at upload time is used.
                // Both calls look up the local records by the new task's GUID, send the job
                // context record first and then the job instance, and each is given a 15-second
                // timeout. Any exception from either call is reported to AppCenter Crashes and is
                // not shown to the user, and the screen has already moved on.
                var apiKey = ApplicationPreferences.AuthenticationKey;
                try
                {
                    ServerSync.Insert.JobCard(apiKey, JobContext.Find.ByGUID(taskId.ToString()).ToPublicInfo(), true, TimeSpan.FromSeconds(15));
                    ServerSync.Insert.JobInstance(apiKey, JobInstance.Find.ByGUID(taskId.ToString()).ToPublicInfo(), true, TimeSpan.FromSeconds(15));
                }
                catch (System.Exception ee)
                {
                    Crashes.TrackError(ee);
                }
                
            }).Start();
            Finish();
        }

        public void OnNewTaskFailed(Exception ex)
        {
            // A null exception skips logging, but the failure message is still shown.
            if (ex != null)
            {
                ErrorLogging.SendError(ex, false);
            }
            CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.FAILED_TO_ADD_JOBINSTANCE_TASK);
        }

        public void ButtonSave_Click(object sender, EventArgs args)
        {
            string name = string.Empty;
            string description = string.Empty;
            // The Click event is raised on the UI thread, where RunOnUiThread runs its action at
            // once. Both fields are therefore filled before the call below reads them.
            RunOnUiThread(() =>
                          {
                              name = FindViewById<EditText>(Resource.Id.editTextName).Text;
                              description = FindViewById<EditText>(Resource.Id.editTextDescription).Text;
                          });

            // The account date and the current UTC time are both passed through alignWithServerUtc
            // before use. The two methods above are handed in as the success and failure
            // callbacks.
            JobInstance.AddNewTaskWithNewParentContext(AccountSettings.AccountGuid, name, description, AccountSettings.UserGuid,
                AccountSettings.AccountDateTime.alignWithServerUtc(), DateTime.UtcNow.alignWithServerUtc(), OnNewTaskSucceeded, OnNewTaskFailed);
        }

        public void ButtonCancel_Click(object sender, EventArgs args) { OnBackPressed(); }
    }
}
