/*
 * Wraps App Center Analytics with one static method per named event. Some attach a dictionary of
 * string properties such as activity type, description or email. Others send the name alone.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;

namespace com.bralavel.mobile.shared.AppAnalytics
{
	class TrackEvents
	{
		/// <summary>
		/// GlobalApplication calls this on every activity resume, carrying the activity type name.
		/// </summary>
		public static void ActivityResumed(string typeNameOfCurrentActivity)
		{
			string eventName = "Activity Resumed";
			var customProps = new Dictionary<string, string>();
			customProps.Add("Activity Type", typeNameOfCurrentActivity);
			Analytics.TrackEvent(eventName, customProps);
		}


		public static void ButtonTap(string buttonActionDescription)
		{
			string eventName = "Button Tapped";
			var customProps = new Dictionary<string, string>();
			customProps.Add("Description", buttonActionDescription);
			Analytics.TrackEvent(eventName, customProps);
		}

		public static void ToggleCamera()
		{
			string eventName = "Toggle Camera";
			Analytics.TrackEvent(eventName);
		}

		public static void LocationBackgroundServiceStarted()
		{
			string eventName = "Location Background Service Started";
			Analytics.TrackEvent(eventName);
		}


		public static void LoginFailed(string userEmail)
		{
			string eventName = "Login Attempt Failed";
			var customProps = new Dictionary<string, string>();
			customProps.Add("User Email", userEmail);
			Analytics.TrackEvent(eventName, customProps);
		}

		public static void RegisterTrial()
		{
			string eventName = "Register Trial Button Tapped";
			Analytics.TrackEvent(eventName);
		}

		/// <summary>
		/// Reads the email inside a try, so a failing preference read still sends the event, with a
		/// blank email. User id and build version are read outside it, so their exceptions
		/// propagate.
		/// </summary>
		public static void InitSessionInfo()
		{
			string userEmail = "";
			try
			{
				userEmail = ApplicationPreferences.Email;
			}
			catch { }

			string eventName = "Session Info";
			var customProps = new Dictionary<string, string>();
			customProps.Add("User Id", AccountSettings.UserGuid.ToString());
			customProps.Add("Build version", DeviceInfo.GetBuildVersionCode());
			customProps.Add("User Email", userEmail);
			Analytics.TrackEvent(eventName, customProps);
		}

		public static void ToggleTorch()
		{
			string eventName = "Toggle Torch";
			Analytics.TrackEvent(eventName);
		}

	}
}
