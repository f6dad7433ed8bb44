using Android.Content;
using AndroidX.Work;
using com.mobile.api;
using com.bralavel.mobile.shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BralaVel
{
	/// <summary>
	/// Periodic sync run by WorkManager.
	/// </summary>
	public class BackgroundDataRefreshWorker : Worker
	{
		/// <summary>
		/// WorkManager does not allow periodic intervals shorter than 15 minutes.
		/// </summary>
		public const short MinimumIntervalInMinutes = 60;

		public BackgroundDataRefreshWorker(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
		{
		}

		public override ListenableWorker.Result DoWork()
		{
			var cancellationSource = new CancellationTokenSource();
			var cancellationToken = cancellationSource.Token;


			// Errors are turned into a Failure result instead of being thrown.
			var task = Task.Run(() =>
			{
				try
				{
					// Make sure the database is up to date with the expected app version.
					DatabaseHelper.CheckAppVersionAndUpdateDatabaseAccordingly();


					// Sync down with the server to see if there are any updates.
					ServerSync.SyncAll(true, true, false, false, TimeSpan.FromSeconds(15));

					return ListenableWorker.Result.InvokeSuccess();

				}
				catch (Exception ex)
				{
					return ListenableWorker.Result.InvokeFailure();
				}
			}, cancellationToken);


			// Waits at most 10 seconds even though the sync timeout is 15. On timeout it returns
			// Retry. Cancelling the token does not stop a task that is already running, so the
			// sync may continue in the background.
			if (task.Wait(TimeSpan.FromSeconds(10)))
			{
				return task.Result;
			}
			else
			{
				cancellationSource.Cancel();
				return ListenableWorker.Result.InvokeRetry();
			}
		}
	}
}
