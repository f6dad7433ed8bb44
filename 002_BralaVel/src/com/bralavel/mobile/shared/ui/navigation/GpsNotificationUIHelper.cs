using System;
using Android.App;
using BralaVel;
using com.bralavel.mobile.shared.DataClasses;

namespace com.bralavel.mobile.shared.ui.navigation
{
	public class GpsNotificationUIHelper
	{
		/// <summary>
		/// True after opening the "enable GPS" screen, when a location must go with each clock
		/// action and GPS is off; the caller then stops.
		/// </summary>
		public static bool ShowGpsDisabledPromptIfRequired(Action<Action> runOnUi, Activity activity, Employee employee, JobContext jobContext)
		{
			if (!ApplicationPreferences.IsLocationRequiredToClockIn() || Gps.IsEnabled())
				return false;

			runOnUi(() => activity.StartActivity(typeof(AlertEnableGpsActivity)));
			return true;
		}
	}
}
