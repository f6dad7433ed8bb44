using Android.App;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// A running task of a job card; it runs while localFinish is before localStart. Tasks made or
	/// finished on this device wait for upload while _IsSynced is false.
	/// </summary>
	public class JobInstance : TableBase
	{
		[PrimaryKey]
		public string _GUID { get; set; }
		public string _JobContextGUID { get; set; }
		public string jobName { get; set; }
		/// <summary>Account time.</summary>
		public DateTime localStart { get; set; }
		/// <summary>Account time.</summary>
		public DateTime localFinish { get; set; }
		public int _employeesWorking { get; set; }
		public bool _IsDeleted { get; set; }
		public bool _IsSynced { get; set; }
		public string _AuthorityGUID { get; set; }

		[Ignore] public Guid GUID { get { return new Guid(_GUID); } }

		public BralaVel.secure.bralavel.com.v2.JobInstancePublicInfo ToPublicInfo()
		{
			return new BralaVel.secure.bralavel.com.v2.JobInstancePublicInfo
			{
				GUID = GUID,
				JobContextGUID = new Guid(_JobContextGUID),
				Name = jobName,
				LocalStart = localStart,
				LocalFinish = localFinish,
				AuthorityGUID = Guid.TryParse(_AuthorityGUID, out var authority) ? authority : Guid.Empty
			};
		}

		public JobContext jobContext()
		{
			return JobContext.Find.ByGUID(_JobContextGUID);
		}

		public string contextName()
		{
			return jobContext()?._Name ?? jobName;
		}

		public List<Employee> employeesWorkingOnThisJobLocally(DateTime accountDateTime, Guid userGuid)
		{
			return Employee.Find.ClockedIn(accountDateTime, userGuid.ToString(), _GUID, false)
				.Select(a => Employee.Find.ByGUID(a.employeeGUID.ToString())).Where(a => a != null).ToList();
		}

		/// <summary>
		/// The employees clocked in on this task: the user's, or everyone's where the account lets the user see all.
		/// </summary>
		int countEmployeesWorking(DateTime accountDateTime, string userGuid)
		{
			return Employee.Find.CountAllClockedInLocallyByAuthority(accountDateTime, userGuid, _GUID, AccountSettings.CanSeeAllActivePersons);
		}

		/// <summary>
		/// Recounts the employees working on this task and saves the count.
		/// </summary>
		public void updateHelpers(DateTime accountDateTime, Guid userGuid)
		{
			_employeesWorking = countEmployeesWorking(accountDateTime, userGuid.ToString());
			if (DatabaseHelper.Save(this))
				TableBase.OnTableDataChanged();
		}

		/// <summary>
		/// Clocks out those of the employees who work on this task. Returns those clocked out.
		/// </summary>
		public List<Employee> UnassignEmployees(Action<Action> runOnUi, Activity activity, List<Employee> employees, DateTime accountDateTime, DateTime utc, Guid userGuid, bool enforceGps, bool userEnforceGps, long localOffsetTicks)
		{
			var clockedOut = new List<Employee>();
			foreach (var employee in employees.Where(a => a != null))
			{
				if (employee.currentJobInstance(accountDateTime)?._GUID != _GUID)
					continue;
				if (employee.WriteClockEntry(runOnUi, activity, ClockEntry.ClockAction.Out, GUID, Guid.Empty, accountDateTime, utc) == null)
					break;
				clockedOut.Add(employee);
			}
			return clockedOut;
		}

		/// <summary>
		/// Clocks this user's employees off the task, then closes it. Returns those clocked out.
		/// </summary>
		public List<Employee> FinishJobInstance(Action<Action> runOnUi, Activity activity, DateTime accountDateTime, DateTime utc, Guid userGuid, bool enforceGps, bool userEnforceGps, long localOffsetTicks)
		{
			var clockedOut = UnassignEmployees(runOnUi, activity, employeesWorkingOnThisJobLocally(accountDateTime, userGuid), accountDateTime, utc, userGuid, enforceGps, userEnforceGps, localOffsetTicks);
			localFinish = accountDateTime;
			_IsSynced = false;
			if (DatabaseHelper.Save(this))
				TableBase.OnTableDataChanged();
			return clockedOut;
		}

		/// <summary>
		/// Makes a job card and a running task of it that share one Guid.
		/// </summary>
		public static void AddNewTaskWithNewParentContext(Guid accountGuid, string name, string description, Guid userGuid, DateTime accountDateTime, DateTime utc, Action<Guid> onSuccess, Action<Exception> onFail)
		{
			var guid = Guid.NewGuid();
			try
			{
				DatabaseHelper.Insert(new JobContext { _GUID = guid.ToString(), _Name = name, _Description = description });
				DatabaseHelper.Insert(new JobInstance { _GUID = guid.ToString(), _JobContextGUID = guid.ToString(), jobName = name, localStart = accountDateTime, localFinish = DateTime.MinValue, _AuthorityGUID = userGuid.ToString() });
			}
			catch (Exception ex)
			{
				onFail(ex);
				return;
			}
			TableBase.OnTableDataChanged();
			onSuccess(guid);
		}

		public class Find
		{
			public static JobInstance ByGUID(string guid)
			{
				var rows = DatabaseHelper.Query<JobInstance>("SELECT * FROM JobInstance WHERE _GUID = ?", guid?.ToLowerInvariant());
				return rows.Count > 0 ? rows[0] : null;
			}

			/// <summary>
			/// The running tasks this device knows of, by name, each with its current worker count for the user (not saved).
			/// </summary>
			public static List<JobInstance> AllLocalRunningJobs(string userGuid)
			{
				var rows = DatabaseHelper.Query<JobInstance>("SELECT * FROM JobInstance WHERE _IsDeleted = 0 AND localFinish < localStart ORDER BY jobName");
				var accountDateTime = AccountSettings.AccountDateTime;
				rows.ForEach(a => a._employeesWorking = a.countEmployeesWorking(accountDateTime, userGuid));
				return rows;
			}
		}
	}
}
