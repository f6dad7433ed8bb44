/*
 * Runs as a WorkManager job that compacts the local database, passing its own seven-day interval
 * to the vacuum call. It reports success when the vacuum completes or throws with one of two exact
 * SQLite messages. Any other exception reports failure.
 */
using Android.Content;
using AndroidX.Work;
using com.mobile.api;
using com.bralavel.mobile.shared;
using System;

namespace BralaVel
{
	public class BackgroundDatabaseCleanupWorker : Worker
	{
		/// <summary>
		/// Seven days is 10080 minutes, well inside the short range.
		/// </summary>
		public static short MinimumIntervalInMinutes = (short)TimeSpan.FromDays(7).TotalMinutes;

		public BackgroundDatabaseCleanupWorker(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
		{
		}

		public override ListenableWorker.Result DoWork()
		{
			try
			{
				DatabaseHelper.Vacuum(TimeSpan.FromMinutes(BackgroundDatabaseCleanupWorker.MinimumIntervalInMinutes));
			}
			catch (Exception ex)
			{
				// The match is on the exact message text, so a differently worded error falls
				// through to failure.
				if (ex.Message == "not an error")
				{
					// do nothing
				}
				else if (ex.Message == "cannot VACUUM - SQL statements in progress")
				{
					// do nothing
				}
				else
				{
					return ListenableWorker.Result.InvokeFailure();
				}
			}

			return ListenableWorker.Result.InvokeSuccess();
		}
	}
}
