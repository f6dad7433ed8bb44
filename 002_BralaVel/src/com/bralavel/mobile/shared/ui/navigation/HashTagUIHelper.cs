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
		/// True when the account has hashtags and none is selected yet; with openSelection the
		/// hashtag list is opened first, and the choice goes to ScannerHelpers.
		/// </summary>
		public static bool IsHashTagHitRequired(Action<Action> runOnUi, Activity activity, bool openSelection)
		{
			if (ScannerHelpers.Get.SelectedHashTagId() != Guid.Empty)
				return false;

			var hashTags = HashTag.Find.AllAvailable();
			if (hashTags == null || hashTags.Count == 0)
				return false;

			if (openSelection)
			{
				SelectHashTagFromList.HashTags = hashTags;
				runOnUi(() => activity.StartActivity(typeof(SelectHashTagFromList)));
			}
			return true;
		}
	}
}
