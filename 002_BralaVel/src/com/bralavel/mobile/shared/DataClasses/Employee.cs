using Android.App;
using BralaVel.secure.bralavel.com.v2;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.ui.navigation;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// An employee, as the server sent it. Its state on this device is its latest clock entry at a
	/// given account time: clocked in while that entry is In.
	/// </summary>
	public class Employee : TableBase
	{
		[PrimaryKey]
		public string _GUID { get; set; }
		public string _FirstName { get; set; }
		public string _LastName { get; set; }
		public bool _IsDeleted { get; set; }

		[Ignore] public string FullName { get { return (_FirstName + " " + _LastName).Trim(); } }

		public ClockEntry MostRecentClockEntryOnDevice(DateTime accountDateTime)
		{
			return DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE employeeGUID = ? AND LocalTime <= ? ORDER BY LocalTime DESC, rowid DESC LIMIT 1",
				new Guid(_GUID), accountDateTime).FirstOrDefault();
		}

		public ClockEntry MostRecentClockOutOnDevice(DateTime accountDateTime)
		{
			return DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE employeeGUID = ? AND action = ? AND LocalTime <= ? ORDER BY LocalTime DESC, rowid DESC LIMIT 1",
				new Guid(_GUID), (int)ClockEntry.ClockAction.Out, accountDateTime).FirstOrDefault();
		}

		public JobInstance currentJobInstance(DateTime accountDateTime)
		{
			var entry = MostRecentClockEntryOnDevice(accountDateTime);
			if (entry == null || entry.action != ClockEntry.ClockAction.In || entry.jobInstanceGUID == Guid.Empty)
				return null;
			return JobInstance.Find.ByGUID(entry.jobInstanceGUID.ToString());
		}

		public ActivityCode currentActivityCode(DateTime accountDateTime)
		{
			var entry = MostRecentClockEntryOnDevice(accountDateTime);
			if (entry == null || entry.action != ClockEntry.ClockAction.In || entry.activityCodeGUID == Guid.Empty)
				return null;
			return ActivityCode.Find.ByGUID(entry.activityCodeGUID.ToString());
		}

		/// <summary>
		/// True when the shift that a clock-out at (or just after) that time closes held time on a
		/// job instance: the clock-ins since the clock-out before it.
		/// </summary>
		public bool ShouldCollectUnit(DateTime accountDateTime)
		{
			var entries = DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE employeeGUID = ? AND LocalTime <= ? ORDER BY LocalTime DESC, rowid DESC",
				new Guid(_GUID), accountDateTime);
			return entries.Skip(entries.FirstOrDefault()?.action == ClockEntry.ClockAction.Out ? 1 : 0)
				.TakeWhile(a => a.action == ClockEntry.ClockAction.In)
				.Any(a => a.jobInstanceGUID != Guid.Empty);
		}

		/// <summary>
		/// Clocks out when clocked in, else in (on no job). Returns the new entry's Guid, or null
		/// when nothing was written.
		/// </summary>
		public Guid? ClockEmployeeInOrOut(Action<Action> runOnUi, Activity activity)
		{
			var dateTime = AccountSettings.AccountDateTime;
			var entry = MostRecentClockEntryOnDevice(dateTime);
			if (entry?.action == ClockEntry.ClockAction.In)
				return WriteClockEntry(runOnUi, activity, ClockEntry.ClockAction.Out, entry.jobInstanceGUID, Guid.Empty, dateTime, DateTime.UtcNow.alignWithServerUtc());
			return WriteClockEntry(runOnUi, activity, ClockEntry.ClockAction.In, Guid.Empty, Guid.Empty, dateTime, DateTime.UtcNow.alignWithServerUtc());
		}

		/// <summary>
		/// Clocks in on the current job instance with that activity code.
		/// </summary>
		public Guid? SwitchToNewActivity(Action<Action> runOnUi, Activity activity, Guid activityCodeGuid)
		{
			return SwitchToNewActivity(runOnUi, activity, currentJobInstance(AccountSettings.AccountDateTime)?.GUID ?? Guid.Empty, activityCodeGuid);
		}

		public Guid? SwitchToNewActivity(Action<Action> runOnUi, Activity activity, Guid jobInstanceGuid, Guid activityCodeGuid)
		{
			return WriteClockEntry(runOnUi, activity, ClockEntry.ClockAction.In, jobInstanceGuid, activityCodeGuid, AccountSettings.AccountDateTime, DateTime.UtcNow.alignWithServerUtc());
		}

		public Guid? SwitchToNoActivity(Action<Action> runOnUi, Activity activity)
		{
			return SwitchToNewActivity(runOnUi, activity, Guid.Empty);
		}

		public Guid? SwitchToNoJobInstanceOrActivity(Action<Action> runOnUi, Activity activity)
		{
			return SwitchToNewActivity(runOnUi, activity, Guid.Empty, Guid.Empty);
		}

		/// <summary>
		/// False after showing the message when the user may not add records, or after the GPS
		/// prompt when a location is required and GPS is off.
		/// </summary>
		public bool MayClock(Action<Action> runOnUi, Activity activity, Guid jobInstanceGuid)
		{
			if (FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime)?.Permission == PermissionFlag.NoAccess)
			{
				CustomMessageUIHelper.ShowMessage(runOnUi, activity, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
				return false;
			}
			var jobContext = jobInstanceGuid == Guid.Empty ? null : JobInstance.Find.ByGUID(jobInstanceGuid.ToString())?.jobContext();
			return !GpsNotificationUIHelper.ShowGpsDisabledPromptIfRequired(runOnUi, activity, this, jobContext);
		}

		/// <summary>
		/// Writes one entry under the selected hashtag, with the location when GPS is enforced.
		/// </summary>
		internal Guid? WriteClockEntry(Action<Action> runOnUi, Activity activity, ClockEntry.ClockAction action, Guid jobInstanceGuid, Guid activityCodeGuid, DateTime accountDateTime, DateTime utc)
		{
			if (!MayClock(runOnUi, activity, jobInstanceGuid))
				return null;

			var entry = new ClockEntry
			{
				_GUID = Guid.NewGuid().ToString(),
				employeeGUID = new Guid(_GUID),
				action = action,
				jobInstanceGUID = jobInstanceGuid,
				activityCodeGUID = activityCodeGuid,
				hashTagGUID = ScannerHelpers.Get.SelectedHashTagId(),
				LocalTime = accountDateTime,
				UtcTime = utc,
				authorityGUID = AccountSettings.UserGuid
			};
			if (ApplicationPreferences.IsLocationRequiredToClockIn())
			{
				entry.latitude = Gps.LastLocation?.Latitude;
				entry.longitude = Gps.LastLocation?.Longitude;
			}
			if (!DatabaseHelper.Insert(entry))
				return null;
			TableBase.OnTableDataChanged();
			return entry.GUID;
		}

		/// <summary>
		/// Clocks out everyone this user clocked in. Returns those clocked out.
		/// </summary>
		public static List<Employee> ClockEveryoneOut(Action<Action> runOnUi, Activity activity)
		{
			var clockedOut = new List<Employee>();
			foreach (var employee in Find.AllClockedInLocallyByAuthority(AccountSettings.AccountDateTime, AccountSettings.UserGuid.ToString()))
			{
				if (employee.ClockEmployeeInOrOut(runOnUi, activity) == null)
					break;
				clockedOut.Add(employee);
			}
			return clockedOut;
		}

		public static DateTime GetLastSync()
		{
			return ApplicationPreferences.LastSuccessfullSync;
		}

		public class Find
		{
			public static List<Employee> AllAvailable()
			{
				return DatabaseHelper.Query<Employee>("SELECT * FROM Employee WHERE _IsDeleted = 0 ORDER BY _FirstName, _LastName");
			}

			public static Employee ByGUID(string guid)
			{
				var rows = DatabaseHelper.Query<Employee>("SELECT * FROM Employee WHERE _GUID = ?", guid?.ToLowerInvariant());
				return rows.Count > 0 ? rows[0] : null;
			}

			/// <summary>
			/// The employees clocked in at that time whose latest entry that user recorded.
			/// </summary>
			public static List<Employee> AllClockedInLocallyByAuthority(DateTime accountDateTime, string userGuid)
			{
				return ClockedIn(accountDateTime, userGuid, null, false).Select(a => ByGUID(a.employeeGUID.ToString())).Where(a => a != null).ToList();
			}

			/// <summary>
			/// Counts those clocked in on that job instance: all recorders' when mustCountAll, else that user's.
			/// </summary>
			public static int CountAllClockedInLocallyByAuthority(DateTime accountDateTime, string userGuid, string jobInstanceGuid, bool mustCountAll)
			{
				return ClockedIn(accountDateTime, userGuid, jobInstanceGuid, mustCountAll).Count;
			}

			internal static List<ClockEntry> ClockedIn(DateTime accountDateTime, string userGuid, string jobInstanceGuid, bool mustCountAll)
			{
				return ClockEntry.LatestPerEmployee(accountDateTime)
					.Where(a => a.action == ClockEntry.ClockAction.In)
					.Where(a => mustCountAll || a.authorityGUID.ToString() == userGuid?.ToLowerInvariant())
					.Where(a => jobInstanceGuid == null || a.jobInstanceGUID.ToString() == jobInstanceGuid.ToLowerInvariant())
					.ToList();
			}
		}
	}
}
