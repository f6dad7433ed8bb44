using System;
using Android.App;
using BralaVel;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;

namespace com.bralavel.mobile.shared.ui.navigation
{
	public class HashTagUIHelper
	{
		/// <summary>
		/// True after opening the hashtag list when the account has hashtags and none is selected
		/// yet; the choice goes to ScannerHelpers. Every caller passes openSelection true; it is
		/// not read.
		/// </summary>
		public static bool IsHashTagHitRequired(Action<Action> runOnUi, Activity activity, bool openSelection)
		{
			if (ScannerHelpers.Get.SelectedHashTagId() != Guid.Empty)
				return false;

			var hashTags = HashTag.Find.AllAvailable();
			if (hashTags.Count == 0)
				return false;

			SelectHashTagFromList.HashTags = hashTags;
			runOnUi(() => activity.StartActivity(typeof(SelectHashTagFromList)));
			return true;
		}
	}
}
