/*
 * Starts App Center with Analytics and Crashes, tags the user by account GUID, and records session
 * info.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace com.bralavel.mobile.shared.AppAnalytics
{
	static class Init
	{
		public static void AppAnalytics(string appSecret)
		{
			AppCenter.Start(appSecret,
			typeof(Analytics), typeof(Crashes));

			AppCenter.SetUserId(AccountSettings.UserGuid.ToString());

			TrackEvents.InitSessionInfo();
		}

	}
}
