/*
 * Serves as the Android application object. On start it validates the database and, only on
 * success, starts analytics, clears the updating flag and schedules background work. Activities
 * report resume and pause here. After more than a minute without lifecycle changes, a resume
 * counts as the app returning; it purges the activity history and may sync on a background thread.
 * Static helpers schedule or cancel two WorkManager periodic jobs and check location and
 * foreground state.
 */
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using com.mobile.api;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppAnalytics;
using com.bralavel.mobile.shared.AppSharedProperties.Sync;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.Extensions_and_Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading;
using BralaVel.Resources.Classes;
using BralaVel.Resources.Classes.AndroidActivity;

namespace InterceptCustomLocalized
{
    [Application(Debuggable = false)]
    public class GlobalApplication : Application
	{
		public GlobalApplication(System.IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}

		/// <summary>
		/// Created lazily on first add, so the readers treat null and empty alike.
		/// </summary>
		List<string> _ActivityTypeHistory;
		const string _appSecret = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// Starts a day in the past so the first activity resume passes the one-minute check and
		/// triggers an app resume.
		/// </summary>
		DateTime _ActivityLifecycleChangedUtc = DateTime.UtcNow.AddDays(-1);
		Lifecycle _ForegroundActivityLifecycleState = Lifecycle.STOPPED;

		public override void OnCreate()
		{
			base.OnCreate();
			Xamarin.Essentials.Platform.Init(this);


			// Analytics and background services start only once the schema validates. If
			// validation fails, the failure goes to Crashes, started for it alone, and none of
			// them start.
			GlobalApplication.CreateAndValidateDatabase(() =>
			{
				com.bralavel.mobile.shared.AppAnalytics.Init.AppAnalytics(_appSecret);
                SyncProperties.Set.IsUpdating(false);
				InitServices();
			});
		}

		public static void InitServices()
		{
			StartBackgroundSyncService();
			TrackEvents.InitSessionInfo();
		}






		public bool IsResumed()
		{
			return _ForegroundActivityLifecycleState == Lifecycle.RESUMED;
		}

		/// <summary>
		/// For example, an activity paused 30 seconds earlier resumes without an app resume, while
		/// one paused two minutes earlier triggers it if the state is not already resumed. The
		/// timestamp and state update after the check, so the check compares against the previous
		/// change.
		/// </summary>
		public void OnActivityResumed(string typeOfActivity)
		{
			if (_ActivityLifecycleChangedUtc < DateTime.UtcNow.Add(-TimeSpan.FromMinutes(1)))
			{
				if (_ForegroundActivityLifecycleState != Lifecycle.RESUMED)
					OnApplicationResumed();
			}

			_ActivityLifecycleChangedUtc = DateTime.UtcNow;
			AddTypeOfCurrentActivityToHistory(typeOfActivity);
			TrackEvents.ActivityResumed(typeOfActivity);

			_ForegroundActivityLifecycleState = Lifecycle.RESUMED;
		}



		public void OnActivityPaused(string typeOfActivity)
		{
			_ActivityLifecycleChangedUtc = DateTime.UtcNow;
			_ForegroundActivityLifecycleState = Lifecycle.PAUSED;
		}




		public void AddTypeOfCurrentActivityToHistory(string typeNameOfActivity)
		{
			if (this._ActivityTypeHistory == null)
				this._ActivityTypeHistory = new List<string>();

			_ActivityTypeHistory.Add(typeNameOfActivity);
		}


		/// <summary>
		/// History is purged before the current activity is added, so after a return only the
		/// resuming activity is in it. The sync runs only when logged in, not already updating and
		/// the last successful sync is over five minutes old.
		/// </summary>
		public void OnApplicationResumed()
		{
			PurgeActivityHistory();

			var syncThread = new System.Threading.Thread(() =>
			{
				if (AccountSettings.IsLoggedIn() && !SyncProperties.Get.IsUpdating())
				{
					if(ApplicationPreferences.LastSuccessfullSync < DateTime.UtcNow.Add(-TimeSpan.FromMinutes(5)))
                    {
						ServerSync.SyncAll(true, true, true, true, TimeSpan.FromSeconds(15));
                    }
				}
			});
			syncThread.Start();
		}



		public string TypeOfCurrentActivity()
		{
			if (this._ActivityTypeHistory == null || this._ActivityTypeHistory.Count == 0)
				return "";

			return _ActivityTypeHistory[_ActivityTypeHistory.Count - 1];
		}


		/// <summary>
		/// Returns the second-to-last entry, or an empty result with fewer than two.
		/// </summary>
		public string TypeOfPreviousActivity()
		{
			if (this._ActivityTypeHistory == null || (this._ActivityTypeHistory.Count < 2))
				return "";

			return _ActivityTypeHistory[_ActivityTypeHistory.Count - 2];
		}



		public void PurgeActivityHistory()
		{
			this._ActivityTypeHistory = new List<string>();
		}








		/// <summary>
		/// On failure App Center starts with Crashes only, so the error is reported without
		/// starting Analytics.
		/// </summary>
		public static void CreateAndValidateDatabase(Action onSuccess)
		{
			DatabaseHelper.ValidateSchema(() =>
			{
				onSuccess();
			},
			(ex) =>
			{
				Microsoft.AppCenter.AppCenter.Start(_appSecret, typeof(Crashes));
				Crashes.TrackError(ex);
			});
		}







		/// <summary>
		/// Cancels every WorkManager job for the app, both periodic workers included.
		/// </summary>
		public static void CancelBackgroundSyncService()
		{
			try
			{
				AndroidX.Work.WorkManager
				  .GetInstance(Application.Context)
				  .CancelAllWork();
			}
			catch (Exception ex)
			{
				ErrorLogging.SendError(ex);
			}
		}

		/// <summary>
		/// Does nothing when logged out. With more than ten pending JobScheduler jobs, all are
		/// cancelled first. The Keep policy leaves an already-enqueued job of the same unique name
		/// untouched, so repeated calls do not reset its schedule. The intervals are 60 and 10080
		/// minutes.
		/// </summary>
		public static void StartBackgroundSyncService()
		{
            if (AccountSettings.IsLoggedIn())
            {
				try
				{
					var jobScheduler = (Android.App.Job.JobScheduler)Application.Context?.GetSystemService(Android.Content.Context.JobSchedulerService);

					if (jobScheduler != null && jobScheduler.AllPendingJobs?.Count > 10)
					{
						jobScheduler.CancelAll();
					}

					var workManager = AndroidX.Work.WorkManager.GetInstance(Application.Context);
					var repeatingRequest = AndroidX.Work.PeriodicWorkRequest.Builder.From<BralaVel.BackgroundDataRefreshWorker>(TimeSpan.FromMinutes(BralaVel.BackgroundDataRefreshWorker.MinimumIntervalInMinutes)).Build();
					workManager.EnqueueUniquePeriodicWork("BackgroundDataRefreshWorker", AndroidX.Work.ExistingPeriodicWorkPolicy.Keep, repeatingRequest);
					var cleanupRequest = AndroidX.Work.PeriodicWorkRequest.Builder.From<BralaVel.BackgroundDatabaseCleanupWorker>(TimeSpan.FromMinutes(BralaVel.BackgroundDatabaseCleanupWorker.MinimumIntervalInMinutes)).Build();
					workManager.EnqueueUniquePeriodicWork("BackgroundDatabaseCleanupWorker", AndroidX.Work.ExistingPeriodicWorkPolicy.Keep, cleanupRequest);

					// Logs the JobScheduler pending count, which doesn't include the WorkManager
					// requests just enqueued if WorkManager schedules them elsewhere.
					com.bralavel.mobile.shared.Extensions_and_Helpers.Debugging.Log("JOBS SCHEDULED: " + jobScheduler?.AllPendingJobs?.Count);
				}
				catch(Exception ex)
                {
					ErrorLogging.SendError(ex);
                }
			}
		}



		public static void TryStartLocationService()
        {
			// Starts location only when clock-in needs it and permission is granted.
			if (ApplicationPreferences.IsLocationRequiredToClockIn() && Gps.LocationPermissionsEnabled)
			{
				Gps.TryStartLocationServices();
			}
		}




        public static bool IsApplicationInTheForeground()
        {
            var appProcessInfo = new Android.App.ActivityManager.RunningAppProcessInfo();
            Android.App.ActivityManager.GetMyMemoryState(appProcessInfo);
            return (appProcessInfo.Importance == Android.App.Importance.Foreground);
        }








        /// <summary>
        /// Cancelling first matters because Keep would otherwise leave the previously enqueued
        /// requests in place.
        /// </summary>
        public void OnApplicationVersionIncreased(string oldVersionCode, string newVersionCode)
		{
			CancelBackgroundSyncService();
			StartBackgroundSyncService();
		}


	}
}
