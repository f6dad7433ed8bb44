using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using BralaVel;
using com.bralavel.mobile.shared.DataClasses;

namespace com.bralavel.mobile.shared.ui.navigation
{
	public class ActivityCodeUIHelper
	{
		/// <summary>
		/// True after opening the activity code list (for a result with requestCode) when there
		/// are codes to choose from: the given ones, or all available ones when none are given.
		/// The choice comes back through ScannerHelpers.Get.SelectedActivityCodeId().
		/// </summary>
		public static bool TryPrompt(Action<Action> runOnUi, Activity activity, int requestCode, Employee employee, Guid jobInstanceGuid, List<ActivityCode> activityCodes)
		{
			var codes = activityCodes ?? ActivityCode.Find.AllAvailable();
			if (codes == null || codes.Count == 0)
				return false;

			SelectActivityCodeFromList.ActivityCodes = codes;
			runOnUi(() => activity.StartActivityForResult(new Intent(activity, typeof(SelectActivityCodeFromList)), requestCode));
			return true;
		}
	}
}
