/*
 * A yes/no confirmation for finishing the job instance that is currently selected. The GUID of
 * that instance is read from ScannerHelpers on each resume, and any pause finishes the activity,
 * so the prompt never survives leaving the screen. A "yes" finishes the job, restarts the
 * background location services and clears the selected instance. If employees were clocked out, it
 * then opens a feedback prompt listing them. A "no" simply goes back.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.ui.navigation;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    [Activity(Label = "FinishJobInstanceConfirmationPromptActivity", LaunchMode = LaunchMode.SingleTask, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FinishJobInstanceConfirmationPromptActivity : ActivityExtended
    {
        /// <summary>
        /// Read again in every OnResume. If nothing is selected, the lookup in ButtonYes_Click
        /// finds no instance and takes the failure branch.
        /// </summary>
        public Guid jobInstanceGuid;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LayoutFinishJobInstanceConfirmationPrompt);

            RunOnUiThread(() =>
            {
                // The btnDelete view acts as "yes" (finish the job) and the btnSave view acts as
                // "no" (go back).
                FindViewById<Button>(Resource.Id.btnDelete).Click += ButtonYes_Click;
                FindViewById<Button>(Resource.Id.btnSave).Click += ButtonNo_Click;
                var fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
                var fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");
                FindViewById<Button>(Resource.Id.btnDelete).SetTypeface(fontRegular, TypefaceStyle.Normal);
                FindViewById<Button>(Resource.Id.btnSave).SetTypeface(fontLight, TypefaceStyle.Normal);
                FindViewById<TextView>(Resource.Id.textViewSectionTitle).SetTypeface(fontRegular, TypefaceStyle.Normal);
                FindViewById<TextView>(Resource.Id.textViewSubHeading).SetTypeface(fontLight, TypefaceStyle.Normal);
            });
        }
        protected override void OnResume()
        {
            base.OnResume();
            jobInstanceGuid = ScannerHelpers.Get.SelectedJobInstanceId();
        }
        protected override void OnPause()
        {
            base.OnPause();

            // Finishing on pause means that switching away from the app, or opening another
            // screen, closes this prompt.
            Finish();
        }
        public void ButtonNo_Click(object sender, EventArgs args)
        { OnBackPressed(); }
        public void ButtonYes_Click(object sender, EventArgs args)
        {
            var jobInstance = JobInstance.Find.ByGUID(jobInstanceGuid.ToString());
            if (jobInstance != null)
            {
                // Returns the employees this call clocked out, which may be null or empty. GPS
                // enforcement comes from both the app setting and the user setting, and the
                // device's offset from server UTC is passed in ticks.
                var clockedOutEmployees = jobInstance.FinishJobInstance(RunOnUiThread, this, AccountSettings.AccountDateTime,
                    DateTime.UtcNow.alignWithServerUtc(),
                    AccountSettings.UserGuid, ApplicationPreferences.EnforceGps, AccountSettings.UserEnforceGps,
                    AccountSettings.localDateTimeOffsetFromServerUtc.Ticks);
                Gps.StartLocationBackgroundServices();
                if (clockedOutEmployees != null && clockedOutEmployees.Count > 0)
                {
                    // ids and names are parallel lists: the entry at index i in each belongs to
                    // the same employee. ids holds the GUID of each employee's latest clock-out
                    // record on the device, not the employee's own GUID.
                    var ids = new List<Guid>();
                    var names = new List<string>();
                    foreach (var employee in clockedOutEmployees)
                    {
                        names.Add(employee.FullName);
                        ids.Add(employee.MostRecentClockOutOnDevice(AccountSettings.AccountDateTime).GUID);
                    }
                    jobInstance.updateHelpers(AccountSettings.AccountDateTime, AccountSettings.UserGuid);
                    UnitsFeedbackUIHelper.ShowPrompt(RunOnUiThread, this, ids, names, false);
                }
                // The selected instance is cleared only when an instance was found. The failure
                // branch leaves the selection unchanged.
                ScannerHelpers.Set.SelectedJobInstanceId(null);
                Finish();
            }
            else
            {
                // If no instance matches the GUID, the prompt closes and a generic "please try
                // again" message is shown instead.
                Finish();
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this,
                    CustomMessageUIHelper.MessageFlags.FAILED_PLEASE_TRY_AGAIN);
            }
            
        }
    }
}
