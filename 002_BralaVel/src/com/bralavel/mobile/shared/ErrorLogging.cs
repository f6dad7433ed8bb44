using System;
using System.Collections.Generic;
using com.bralavel.mobile.shared.DataClasses;
using Microsoft.AppCenter.Crashes;

namespace com.bralavel.mobile.shared
{
	public class ErrorLogging
	{
		/// <summary>
		/// Stores the error for upload and reports it to App Center. With sendNow (and logged in)
		/// the row is sent at once; otherwise the next full sync sends it.
		/// </summary>
		public static void SendError(Exception ex, bool sendNow = true)
		{
			if (ex == null)
				return;

			try
			{
				Crashes.TrackError(ex);

				var error = new Error
				{
					_Message = ex.Message,
					_StackTrace = ex.StackTrace ?? "",
					Tags = new List<string> { ex.GetType().FullName }
				};
				Error.Insert(error);

				if (sendNow && AccountSettings.IsLoggedIn())
					error.Sync(com.mobile.api.ServerSync.SendErrors, ApplicationPreferences.AuthenticationKey);
			}
			catch (Exception)
			{
				// Nothing is left to report a failure to.
			}
		}
	}
}
