// Stand-in for AndroidX.Work (WorkManager keeping unique periodic work, run by the device) and Android.App.Job.JobScheduler.
using System;
using System.Collections.Generic;
using Android.Content;

namespace AndroidX.Work
{
	public enum ExistingPeriodicWorkPolicy
	{
		Keep = 1
	}

	public partial class WorkerParameters
	{
	}

	public abstract partial class ListenableWorker : Java.Lang.Object
	{
		public partial class Result : Java.Lang.Object
		{
			readonly string name;

			Result(string name)
			{
				this.name = name;
			}

			public static Result InvokeSuccess() => new Result("Success");
			public static Result InvokeFailure() => new Result("Failure");
			public static Result InvokeRetry() => new Result("Retry");

			public override string ToString() => name;
		}

		protected ListenableWorker(Context context, WorkerParameters workerParams)
		{
		}
	}

	public abstract partial class Worker : ListenableWorker
	{
		protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
		{
		}

		public abstract Result DoWork();
	}

	public partial class PeriodicWorkRequest : Java.Lang.Object
	{
		internal Type workerType;
		internal TimeSpan interval;

		public partial class Builder
		{
			PeriodicWorkRequest request;

			// Android refuses periodic work more often than every 15 minutes and raises the interval to it.
			public static Builder From<T>(TimeSpan repeatInterval) where T : ListenableWorker =>
				new Builder { request = new PeriodicWorkRequest { workerType = typeof(T), interval = repeatInterval < TimeSpan.FromMinutes(15) ? TimeSpan.FromMinutes(15) : repeatInterval } };

			public PeriodicWorkRequest Build() => request;
		}
	}

	public partial class WorkManager : Java.Lang.Object
	{
		static WorkManager instance;
		// Unique work by name, in the order it was enqueued.
		internal static readonly List<KeyValuePair<string, PeriodicWorkRequest>> unique = new List<KeyValuePair<string, PeriodicWorkRequest>>();

		public static WorkManager GetInstance(Context context)
		{
			if (context == null)
				throw new Java.Lang.IllegalStateException("WorkManager is not initialized properly.");
			return instance ?? (instance = new WorkManager());
		}

		// Keep: work already enqueued under the name stays as it is.
		public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest request)
		{
			lock (unique)
				if (!unique.Exists(p => p.Key == uniqueWorkName))
					unique.Add(new KeyValuePair<string, PeriodicWorkRequest>(uniqueWorkName, request));
		}

		public void CancelAllWork()
		{
			lock (unique)
				unique.Clear();
		}
	}
}

namespace Android.App.Job
{
	public partial class JobInfo : Java.Lang.Object
	{
	}

	// The app schedules no jobs of its own; it only counts and clears them, so none are pending.
	public partial class JobScheduler : Java.Lang.Object
	{
		public IList<JobInfo> AllPendingJobs => new List<JobInfo>();

		public void CancelAll()
		{
		}
	}
}
