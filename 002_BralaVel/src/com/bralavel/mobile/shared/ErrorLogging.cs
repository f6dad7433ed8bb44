using System;
using com.bralavel.mobile.shared.DataClasses;
using Microsoft.AppCenter.Crashes;

namespace com.bralavel.mobile.shared
{
	public class ErrorLogging
	{
		/// <summary>
		/// Stores the error for upload and reports it to App Center. With sendNow the row is sent
		/// at once (Error.Sync sends nothing when not logged in, as the key is then empty); the
		/// next full sync sends what is left.
		/// </summary>
		public static void SendError(Exception ex, bool sendNow = true)
		{
			try
			{
				Crashes.TrackError(ex);

				var error = new Error
				{
					_Message = ex.Message,
					_StackTrace = ex.StackTrace ?? ""
				};
				Error.Insert(error);

				if (sendNow)
					error.Sync(com.mobile.api.ServerSync.SendErrors, ApplicationPreferences.AuthenticationKey);
			}
			catch (Exception)
			{
				// Nothing is left to report a failure to.
			}
		}
	}
}
