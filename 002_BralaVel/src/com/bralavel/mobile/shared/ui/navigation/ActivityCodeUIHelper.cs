using System;
using Android.App;
using Android.Content;
using BralaVel;
using com.bralavel.mobile.shared.DataClasses;

namespace com.bralavel.mobile.shared.ui.navigation
{
	public class ActivityCodeUIHelper
	{
		/// <summary>
		/// True after opening the list of all available activity codes (for a result with
		/// requestCode) when there are any. The choice comes back through
		/// ScannerHelpers.Get.SelectedActivityCodeId(). employee, jobInstanceGuid and the last
		/// argument (every caller passes null) are not read.
		/// </summary>
		public static bool TryPrompt(Action<Action> runOnUi, Activity activity, int requestCode, Employee employee, Guid jobInstanceGuid, object unused)
		{
			var codes = ActivityCode.Find.AllAvailable();
			if (codes.Count == 0)
				return false;

			SelectActivityCodeFromList.ActivityCodes = codes;
			runOnUi(() => activity.StartActivityForResult(new Intent(activity, typeof(SelectActivityCodeFromList)), requestCode));
			return true;
		}
	}
}
