using System;
using Android.App;
using BralaVel;
using com.bralavel.mobile.shared.AppSharedProperties.Common;

namespace com.bralavel.mobile.shared.ui.navigation
{
	/// <summary>
	/// Opens the screen of a job instance. SelectedJobInstanceActivity reads the job from
	/// ScannerHelpers.
	/// </summary>
	public class SelectedJobInstanceUIHelper
	{
		public static void ShowJobInstanceScreen(Action<Action> runOnUi, Activity activity, Guid jobInstanceGuid)
		{
			ScannerHelpers.Set.SelectedJobInstanceId(jobInstanceGuid);
			ShowSelectedJobInstanceScreen(runOnUi, activity);
		}

		/// <summary>
		/// Opens the job instance already selected in ScannerHelpers.
		/// </summary>
		public static void ShowSelectedJobInstanceScreen(Action<Action> runOnUi, Activity activeActivity)
		{
			runOnUi(() => activeActivity.StartActivity(typeof(SelectedJobInstanceActivity)));
		}
	}
}
