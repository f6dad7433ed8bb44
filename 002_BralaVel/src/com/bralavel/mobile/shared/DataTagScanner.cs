using Android.App;
using Android.Content;
using BralaVel;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.ui.navigation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// Acts on a scanned text: an employee is clocked in or out under the selected job instance,
	/// activity code and hashtag; a job card, activity code or hashtag is selected for the scans
	/// that follow.
	/// </summary>
	public class DataTagScanner
	{
		public enum ScanMode
		{
			In,
			Out
		}

		public List<Employee> employeeCache;

		readonly Action<Action> runOnUi;
		readonly Activity activity;
		readonly Action<DataTag, Employee, bool, bool> onEmployeeScanSuccess;
		readonly Action<DataTag> onJobCard;
		readonly Action<DataTag> onActivityCode;
		readonly Action<DataTag> onHashTag;
		readonly bool playSound;
		readonly ScanMode mode;

		public DataTagScanner(Action<Action> runOnUi, Activity activity, Action<DataTag, Employee, bool, bool> onEmployeeScanSuccess,
			Action<DataTag> onJobCard, Action<DataTag> onActivityCode, Action<DataTag> onHashTag, bool playSound, ScanMode mode)
		{
			this.runOnUi = runOnUi;
			this.activity = activity;
			this.onEmployeeScanSuccess = onEmployeeScanSuccess;
			this.onJobCard = onJobCard;
			this.onActivityCode = onActivityCode;
			this.onHashTag = onHashTag;
			this.playSound = playSound;
			this.mode = mode;
		}

		public void scan(string text)
		{
			var tag = new DataTag(text, employeeCache);
			switch (tag.type)
			{
				case DataTag.TagType.Employee:
					ScanEmployee(tag);
					break;
				case DataTag.TagType.JobCard:
					SelectJobCard(tag.guid);
					onJobCard?.Invoke(tag);
					break;
				case DataTag.TagType.ActivityCode:
					ScannerHelpers.Set.SelectedActivityCodeId(tag.guid);
					onActivityCode?.Invoke(tag);
					break;
				case DataTag.TagType.HashTag:
					ScannerHelpers.Set.SelectedHashTagId(tag.guid);
					onHashTag?.Invoke(tag);
					break;
			}
		}

		/// <summary>
		/// In mode In a clocked-out employee is clocked in, and a clocked-in one is moved onto the
		/// selected job or activity; in mode Out a clocked-in employee is clocked out. A refused
		/// check writes nothing and reports nothing.
		/// </summary>
		void ScanEmployee(DataTag tag)
		{
			var employee = tag.employee;
			var dateTime = AccountSettings.AccountDateTime;
			var jobInstanceGuid = ScannerHelpers.Get.SelectedJobInstanceId();
			var activityCodeGuid = ScannerHelpers.Get.SelectedActivityCodeId();
			var entry = employee.MostRecentClockEntryOnDevice(dateTime);
			var isClockedIn = entry?.action == ClockEntry.ClockAction.In;

			if (mode == ScanMode.In && HashTagUIHelper.IsHashTagHitRequired(runOnUi, activity, true))
				return;
			if (!employee.MayClock(runOnUi, activity, mode == ScanMode.In ? jobInstanceGuid : Guid.Empty))
				return;

			Guid? written = null;
			if (mode == ScanMode.Out)
			{
				if (isClockedIn)
					written = employee.ClockEmployeeInOrOut(runOnUi, activity);
			}
			else if (!isClockedIn || (jobInstanceGuid != Guid.Empty || activityCodeGuid != Guid.Empty)
				&& (entry.jobInstanceGUID != jobInstanceGuid || entry.activityCodeGUID != activityCodeGuid))
			{
				written = employee.SwitchToNewActivity(runOnUi, activity, jobInstanceGuid, activityCodeGuid);
			}
			onEmployeeScanSuccess?.Invoke(tag, employee, written != null, playSound);
		}

		/// <summary>
		/// Selects the card's running job instance; with several, the user picks one.
		/// </summary>
		void SelectJobCard(Guid jobCardGuid)
		{
			ScannerHelpers.Set.SelectedJobCardId(jobCardGuid);
			var jobInstances = JobInstance.Find.AllLocalRunningJobs(AccountSettings.UserGuid.ToString())
				.Where(a => a._JobContextGUID == jobCardGuid.ToString()).ToList();
			ScannerHelpers.Set.SelectedJobInstanceId(jobInstances.Count == 1 ? jobInstances[0].GUID : (Guid?)null);
			if (jobInstances.Count > 1)
			{
				SelectRunningJobInstanceActivity.jobInstances = jobInstances;
				runOnUi(() => activity.StartActivity(new Intent(activity, typeof(SelectRunningJobInstanceActivity))));
			}
		}
	}
}
