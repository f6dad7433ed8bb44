/*
 * Starts CollectDataForClockOutActivity with the clock entries that need units and the matching
 * employee names. The single-entry overload wraps its arguments in one-element lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using BralaVel;

namespace com.bralavel.mobile.shared.ui.navigation
{
	/// <summary>
	/// Asks for the units done in the time just closed, one clock-out entry after another
	/// (CollectDataForClockOutActivity).
	/// </summary>
	public class UnitsFeedbackUIHelper
	{
		public static void ShowPrompt(Action<Action> runOnUi, Activity activity, Guid clockEntryGuid, string employeeName, bool showEmployeeClockedOutScreen)
		{
			ShowPrompt(runOnUi, activity, new List<Guid> { clockEntryGuid }, new List<string> { employeeName }, showEmployeeClockedOutScreen);
		}

		public static void ShowPrompt(Action<Action> runOnUi, Activity activity, List<Guid> clockEntryGuids, List<string> employeeNames, bool showEmployeeClockedOutScreen)
		{
			var intent = new Intent(activity, typeof(CollectDataForClockOutActivity));
			// Guids travel as strings because the extra is a string list. The names list is passed
			// as given, with no check that it lines up with the GUIDs.
			intent.PutStringArrayListExtra("clockEntryGUIDs", clockEntryGuids.Select(a => a.ToString()).ToList());
			intent.PutStringArrayListExtra("employeeNames", employeeNames);
			intent.PutExtra("showEmployeeClockedOutScreen", showEmployeeClockedOutScreen);
			runOnUi(() => activity.StartActivity(intent));
		}
	}
}
