// Stand-in for AndroidX.Work (WorkManager keeping unique periodic work, run by the device) and Android.App.Job.JobScheduler.
using System;
using System.Collections.Generic;
using Android.Content;

namespace AndroidX.Work
{
	public enum ExistingPeriodicWorkPolicy
	{
		Replace,
		Keep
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
			ApplicationContext = context;
		}

		public Context ApplicationContext { get; }
	}

	public abstract partial class Worker : ListenableWorker
	{
		protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
		{
		}

		public abstract Result DoWork();
	}

	public partial class WorkRequest : Java.Lang.Object
	{
		internal Type workerType;
	}

	public partial class PeriodicWorkRequest : WorkRequest
	{
		// Android refuses periodic work more often than every 15 minutes and raises the interval to it.
		public static readonly TimeSpan MinPeriodicInterval = TimeSpan.FromMinutes(15);

		internal TimeSpan interval;

		public partial class Builder
		{
			readonly Type workerType;
			readonly TimeSpan interval;

			Builder(Type workerType, TimeSpan interval)
			{
				this.workerType = workerType;
				this.interval = interval < MinPeriodicInterval ? MinPeriodicInterval : interval;
			}

			public static Builder From<T>(TimeSpan repeatInterval) where T : ListenableWorker => new Builder(typeof(T), repeatInterval);

			public PeriodicWorkRequest Build() => new PeriodicWorkRequest { workerType = workerType, interval = interval };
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

		public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest request)
		{
			lock (unique)
			{
				int i = unique.FindIndex(p => p.Key == uniqueWorkName);
				if (i >= 0 && policy == ExistingPeriodicWorkPolicy.Keep)
					return;
				if (i >= 0)
					unique.RemoveAt(i);
				unique.Add(new KeyValuePair<string, PeriodicWorkRequest>(uniqueWorkName, request));
			}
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

	// The app schedules no jobs of its own; it only counts and clears them.
	public partial class JobScheduler : Java.Lang.Object
	{
		internal static readonly List<JobInfo> pending = new List<JobInfo>();

		public IList<JobInfo> AllPendingJobs
		{
			get
			{
				lock (pending)
					return new List<JobInfo>(pending);
			}
		}

		public void CancelAll()
		{
			lock (pending)
				pending.Clear();
		}
	}
}
