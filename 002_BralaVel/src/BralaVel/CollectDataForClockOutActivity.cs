/*
 * Collects a completed-units count for each clock entry passed in through the intent, one employee
 * at a time, working from the end of the parallel GUID and name lists back to the start. OnCreate
 * reads both lists and finishes the activity if they are missing or empty. OnResume shows the name
 * of the last remaining employee. Each accepted OK tap saves the number to the last clock entry,
 * removes that entry from both lists and calls OnResume to show the next name. After the final
 * entry it can open a success screen with the starting count, and then finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.ui.navigation;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
	[Activity(Label = "Collect Data", MainLauncher = false,
		Icon = "@drawable/icon",
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		WindowSoftInputMode = Android.Views.SoftInput.AdjustPan,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

	public class CollectDataForClockOutActivity : ActivityExtended
	{
		/// <summary>
		/// Starts at creation time, so a tap within the first quarter second is also ignored.
		/// </summary>
		private DateTime buttonOKLastClick = DateTime.UtcNow;
        
        /// <summary>
        /// Parallel to employeeNames: index i of each list is the same person, and both lists only
        /// ever shrink from the end, together.
        /// </summary>
        public List<string> clockEntryGUIDs;
		public List<string> employeeNames;
		/// <summary>
		/// Set once from the starting count and never decremented, so it still holds the full total
		/// for the final message.
		/// </summary>
		public int totalEmployeesProcessed = 0;
		public bool showEmployeeClockedOutScreen = false;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.collect_data_screen);

			try
			{
				showEmployeeClockedOutScreen = Intent.GetBooleanExtra("showEmployeeClockedOutScreen", false);
				
				// A missing extra returns null, and ToList on null throws, which lands in the
				// catch.
				clockEntryGUIDs = Intent.GetStringArrayListExtra("clockEntryGUIDs").ToList();
				employeeNames = Intent.GetStringArrayListExtra("employeeNames").ToList();
				totalEmployeesProcessed = clockEntryGUIDs.Count();
			}
			catch {
				this.Finish();
			}
			finally {
				// The finally also runs after the catch; Finish does not end this method, so the
				// click handler below is still attached.
				if (clockEntryGUIDs == null || clockEntryGUIDs.Count == 0)
					this.Finish();
			}
			RunOnUiThread(() =>
			{
				FindViewById<Button>(Resource.Id.ButtonOK).Click += ButtonOK_Click;
			});
		}
		protected override void OnResume()
		{
			base.OnResume();

			SetFonts();

			if (clockEntryGUIDs != null && clockEntryGUIDs.Count() > 0)
			{
				// Shows the last name because ButtonOK_Click always updates the last GUID, which
				// keeps the heading and the saved entry matched.
				FindViewById<TextView>(Resource.Id.textViewScreenHeading).Text = "Enter units completed by " + employeeNames[employeeNames.Count() - 1];
				return;
			}
			else {
				this.Finish();
				return;
			}
		}

		private void SetFonts()
		{
			Typeface lightFace = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
			Typeface regularFace = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

			FindViewById<EditText>(Resource.Id.textViewUnitCount).SetTypeface(regularFace, TypefaceStyle.Normal);
			FindViewById<TextView>(Resource.Id.textViewScreenHeading).SetTypeface(lightFace, TypefaceStyle.Normal);
			FindViewById<Button>(Resource.Id.ButtonOK).SetTypeface(regularFace, TypefaceStyle.Normal);
		}

		public void ButtonOK_Click(object sender, EventArgs args)
		{
            // Example: last accepted tap at 10.00 s, new tap at 10.20 s; 10.00 > 9.95, so the tap
            // is dropped.
            if (buttonOKLastClick > DateTime.UtcNow.AddSeconds(-.25))
				return;
            
			buttonOKLastClick = DateTime.UtcNow;

			var textView = FindViewById<EditText>(Resource.Id.textViewUnitCount);

			// On bad input both lists stay unchanged, so the same employee is asked again.
			if (!textView.Text.IsDecimal()) 
			{
				// custom message window
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, "Not A Number", "Please enter a valid number and try again.", "OK");
				return;
			}

			ClockEntry.UpdateUnitCount(clockEntryGUIDs[clockEntryGUIDs.Count() - 1], decimal.Parse(textView.Text));
			

			// A count of one means the entry just saved was the final one.
			if (clockEntryGUIDs.Count() == 1)
			{
				if (showEmployeeClockedOutScreen)
				{ 
					var intent = new Android.Content.Intent(this, typeof(EmployeeScanSuccessActivity));
					intent.PutExtra("Message", totalEmployeesProcessed.ToString() + " workers clocked out with units recorded");
					intent.PutExtra("ReturnToScannerWithJobGuid", "");
					intent.PutExtra("ReturnToJobInstance", "false");
                    this.StartActivity(intent);
				}

				this.Finish();				
			}
			else
			{
				// Dropping the last item from both lists brings the next employee to the end, and
				// OnResume then redraws the heading for them.
				clockEntryGUIDs.RemoveAt(clockEntryGUIDs.Count() - 1);
				employeeNames.RemoveAt(employeeNames.Count() - 1);
				OnResume();
			}
		}
	}	
}
