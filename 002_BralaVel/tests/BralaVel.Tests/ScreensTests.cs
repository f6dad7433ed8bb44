/*
 * Screen-level scenarios for the employees list, the jobs list, a single job's screen and the GPS
 * alert. LogInWithCrew supplies the starting crew. Each test then clicks, types, swipes or calls
 * app methods directly, and checks the screen text and the employees' latest clock entries as of
 * the account time. Some tests also alter database rows or static screen state mid-flow to reach
 * edge cases.
 */
using System;
using System.Linq;
using AndroidHost;
using BralaVel.secure.bralavel.com.v2;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using Xunit;

namespace BralaVel.Tests
{
	[Collection("phone")]
	public class ScreensTests
	{
		/// <summary>
		/// GUID of the seeded activity code that the picker search "pru" finds.
		/// </summary>
		const string Pruning = "c0000000-0000-4000-8000-000000000002";
		readonly Server server;

		public ScreensTests(Server server)
		{
			this.server = server;
		}

		static Employee E(string guid) => Employee.Find.ByGUID(guid);

		static DateTime Now => AccountSettings.AccountDateTime;

		/// <summary>
		/// False when the employee has no entry at all, because the null-conditional yields null.
		/// </summary>
		static bool ClockedIn(string guid) => E(guid).MostRecentClockEntryOnDevice(Now)?.action == ClockEntry.ClockAction.In;

		/// <summary>
		/// Logs in, picks a hashtag and clocks the sample crew in: Aroha on the job, Ben on the job with Pruning, Mei plain.
		/// </summary>
		static void LogInWithCrew()
		{
			Phone.LogIn();
			ScannerHelpers.Set.SelectedHashTagId(new Guid(Phone.Rain));
			// Passing a => a() as runOnUi runs each UI callback inline on the test thread.
			E(Phone.Aroha).SwitchToNewActivity(a => a(), Device.TopActivity, new Guid(Phone.NorthJob), Guid.Empty);
			E(Phone.Ben).SwitchToNewActivity(a => a(), Device.TopActivity, new Guid(Phone.NorthJob), new Guid(Pruning));
			E(Phone.Mei).ClockEmployeeInOrOut(a => a(), Device.TopActivity);
		}

		/// <summary>
		/// Clicks, then polls until the given text appears in the screen text.
		/// </summary>
		static void Open(string button, string shows)
		{
			Phone.Do(() => Device.Click(button));
			Phone.WaitFor(() => Device.Screen().Contains(shows));
		}

		[Fact]
		public void EmployeesScreenListsAndFilters()
		{
			LogInWithCrew();
			// Rows read "[position] name | job | activity | hours", with absent parts left out, as
			// the plain row below shows.
			Open("buttonEmployees", "[1] Ben Carter | North Block | Pruning | 0h");
			Assert.Contains("[2] Mei Lin | 0h", Device.Screen());

			Phone.Do(() => Device.Click("layoutHamburger"));
			Phone.Do(() => Device.Type("editTextSearch", "ben"));
			Phone.WaitFor(() => !Device.Screen().Contains("Aroha"));
		}

		[Fact]
		public void SwipeRightEndsActivityThenJobThenClocksOut()
		{
			LogInWithCrew();
			Open("buttonEmployees", "Pruning");
			// Each right swipe on the row with both a job and an activity removes one level: first
			// the activity, then the job, then the clock-in itself, which leads to the units
			// prompt.
			Phone.Do(() => Device.Swipe("right", "list", 1));
			Assert.Null(E(Phone.Ben).currentActivityCode(Now));
			Assert.NotNull(E(Phone.Ben).currentJobInstance(Now));
			Phone.Do(() => Device.Swipe("right", "list", 1));
			Assert.Null(E(Phone.Ben).currentJobInstance(Now));
			Assert.True(ClockedIn(Phone.Ben));
			Phone.Do(() => Device.Swipe("right", "list", 1));
			Assert.False(ClockedIn(Phone.Ben));
			Phone.WaitFor(() => Phone.Top == "CollectDataForClockOutActivity");
		}

		[Fact]
		public void SwipeLeftAppliesThePickedActivityCode()
		{
			LogInWithCrew();
			Open("buttonEmployees", "Aroha");
			// A left swipe opens the activity picker. The chosen code is added while the employee
			// keeps the job.
			Phone.Do(() => Device.Swipe("left", "list", 0));
			Assert.Equal("SelectActivityCodeFromList", Phone.Top);
			Phone.Do(() => Device.Menu());
			Phone.Do(() => Device.Type("searchField", "pru"));
			Assert.DoesNotContain("Planting", Device.Screen());
			Phone.Do(() => Device.Item("listView", 0));
			Phone.WaitFor(() => E(Phone.Aroha).currentActivityCode(Now)?._GUID == Pruning);
			Assert.Equal(Phone.NorthJob, E(Phone.Aroha).currentJobInstance(Now)._GUID);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ClockAllOutOnlyWhereTheAccountAllowsIt(bool allowed)
		{
			LogInWithCrew();
			AccountSettings.AllowClockOutAllFeature = allowed;
			Open("buttonEmployees", "Mei");
			Phone.Do(() => Device.Click("layoutHamburger"));
			// The clock-all-out entry appears in the menu only when the account setting allows it.
			Assert.Equal(allowed, Device.Screen().Contains("usersListClockAllOut"));
			if (allowed)
			{
				Phone.Do(() => Device.Click("usersListClockAllOut"));
				Phone.WaitFor(() => Device.Screen().Contains("0 employees clocked in"));
				Assert.Empty(Employee.Find.AllClockedInLocallyByAuthority(Now, AccountSettings.UserGuid.ToString()));
			}
		}

		[Theory]
		[InlineData("right")]
		[InlineData("left")]
		[InlineData("all")]
		public void NoAccessToAddRecordsShowsTheMessageAndWritesNothing(string action)
		{
			LogInWithCrew();
			// Every permission row is set to NoAccess, so each of the three actions must stop at
			// the message screen with the entry count unchanged.
			DatabaseHelper.Execute("UPDATE FeaturePermission SET Permission = ?", (int)PermissionFlag.NoAccess);
			Open("buttonEmployees", "Pruning");
			var entries = DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry").Count;
			if (action == "all")
			{
				Phone.Do(() => Device.Click("layoutHamburger"));
				Phone.Do(() => Device.Click("usersListClockAllOut"));
			}
			else
				Phone.Do(() => Device.Swipe(action, "list", 1));
			Phone.WaitFor(() => Phone.Top == "CustomMessageActivity");
			Assert.Equal(entries, DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry").Count);
		}

		[Fact]
		public void JobsScreenCountsFiltersAndAddsANewTask()
		{
			LogInWithCrew();
			// The seeded job shows 2, matching the two crew members switched onto it.
			Open("buttonJobs", "North Block | 2");
			Phone.Do(() => Device.Menu());
			Phone.Do(() => Device.Type("editTextSearch", "xyz"));
			Phone.WaitFor(() => Device.Screen().Contains("No active jobs."));
			// A running job without a name of its own is passed over by the search.
			DatabaseHelper.Execute("UPDATE JobInstance SET jobName = NULL");
			Phone.Do(() => Device.Type("editTextSearch", "north"));
			Phone.WaitFor(() => Device.Screen().Contains("No active jobs."));
			Phone.Do(() => Device.Back());
			Phone.Do(() => Device.Menu());
			Open("buttonAddJobs", "editTextName");
			// A random suffix keeps the name unique, so the server-log checks cannot match a job
			// added by another test.
			var name = "Zeta " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Phone.Do(() => Device.Type("editTextName", name));
			Phone.Do(() => Device.Type("editTextDescription", "Rows 81-120"));
			Phone.Do(() => Device.Click("btnSave"));
			Phone.WaitFor(() => Phone.Top == "SelectedJobInstanceActivity" && Device.Screen().Contains(name));
			// Saving adds both a job card and a job instance, and uploads each as its own server
			// log line.
			Phone.WaitFor(() => server.Printed.Contains("upload: jobcards 1 " + name) && server.Printed.Contains("upload: jobinstances 1 " + name));
		}

		static void OpenJob(string guid)
		{
			// Opens the job screen directly rather than through the jobs list.
			Phone.Do(() => com.bralavel.mobile.shared.ui.navigation.SelectedJobInstanceUIHelper.ShowJobInstanceScreen(a => a(), Device.TopActivity, new Guid(guid)));
			Phone.WaitFor(() => Phone.Top == "SelectedJobInstanceActivity");
		}

		[Fact]
		public void JobScreenScansAndAdoptsAWorker()
		{
			LogInWithCrew();
			Open("buttonJobs", "North Block");
			Phone.Do(() => Device.Item("activeJobsListView", 0));
			Phone.WaitFor(() => Device.Screen().Contains("Ben Carter"));
			Open("buttonSelectedJobScanWorkerIn", "QrScannerActivity");
			Phone.Do(() => Device.Back());
			// Adopting goes through the employee list, a search and a pick. The final click on
			// buttonNone then shows the adopted worker on the job screen.
			Open("buttonSelectedJobAdoptWorker", "listViewDropList");
			Phone.Do(() => Device.Menu());
			Phone.Do(() => Device.Type("editTextSearch", "mei"));
			Phone.Do(() => Device.Item("listViewDropList", 0));
			Open("buttonNone", "Mei Lin");
			Assert.Equal(Phone.NorthJob, E(Phone.Mei).currentJobInstance(Now)._GUID);
		}

		[Fact]
		public void JobClosedWhileAWorkerIsPickedIsLeftWithoutTheWorker()
		{
			LogInWithCrew();
			OpenJob(Phone.NorthJob);
			Open("buttonSelectedJobAdoptWorker", "listViewDropList");
			// The screen's static jobInstance is given a finish time while the list is open, so
			// the job has ended before the pick is made.
			var job = SelectedJobInstanceActivity.jobInstance;
			job.localFinish = job.localStart.AddHours(1);
			Phone.Do(() => Device.Item("listViewDropList", 0));
			Phone.WaitFor(() => Phone.Top == "QrScannerActivity");
			Assert.Null(E(Phone.Mei).currentJobInstance(Now));
		}

		[Fact]
		public void JobScreenSwipeRightClocksTheWorkerOffWithUnits()
		{
			LogInWithCrew();
			OpenJob(Phone.NorthJob);
			Phone.WaitFor(() => Device.Screen().Contains("[1] Aroha"));
			// Row 1 of the job's clocked-in list, whose right swipe clocks the worker off and asks
			// for units.
			Phone.Do(() => Device.Swipe("right", "Employeesclockedinlistview", 1));
			Phone.WaitFor(() => Phone.Top == "CollectDataForClockOutActivity");
			Phone.Do(() => Device.Type("textViewUnitCount", "12"));
			Phone.Do(() => Device.Click("ButtonOK"));
			Assert.False(ClockedIn(Phone.Aroha));
			Assert.Equal(12m, E(Phone.Aroha).MostRecentClockOutOnDevice(Now).units);
		}

		[Fact]
		public void FinishingAJobClocksItsWorkersOutAndAsksTheirUnits()
		{
			LogInWithCrew();
			Guid job = Guid.Empty;
			// Creates a new job with its own job card. The first callback captures its GUID, and
			// the error callback rethrows so that a failure ends the test.
			JobInstance.AddNewTaskWithNewParentContext(AccountSettings.AccountGuid, "Yard", "", AccountSettings.UserGuid, Now, DateTime.UtcNow, g => job = g, ex => throw ex);
			foreach (var worker in new[] { Phone.Aroha, Phone.Mei })
				E(worker).SwitchToNewActivity(a => a(), Device.TopActivity, job, Guid.Empty);
			OpenJob(job.ToString());
			Phone.Do(() => Device.Menu());
			Open("button2", "btnDelete");
			Phone.Do(() => Device.Click("btnDelete"));
			// Finishing the job asks for units once per worker still on it, one prompt after
			// another, hence two rounds.
			for (var i = 0; i < 2; i++)
			{
				Phone.WaitFor(() => Phone.Top == "CollectDataForClockOutActivity");
				Phone.Do(() => Device.Type("textViewUnitCount", "5"));
				Phone.Do(() => { Device.Wait(0.3); Device.Click("ButtonOK"); });
			}
			Assert.DoesNotContain(JobInstance.Find.AllLocalRunningJobs(AccountSettings.UserGuid.ToString()), a => a.GUID == job);
			Assert.All(new[] { Phone.Aroha, Phone.Mei }, w => Assert.Equal(5m, E(w).MostRecentClockOutOnDevice(Now).units));
			// The crew member not moved onto the new job stays clocked in.
			Assert.True(ClockedIn(Phone.Ben));
		}

		[Fact]
		public void GpsScreenShowsWhenRequiredAndOffAndClosesWhenOn()
		{
			Phone.LogIn();
			ApplicationPreferences.EnforceGps = true;
			Device.SetGps(false);
			// With GPS enforced and switched off, the clock attempt returns null and opens the GPS
			// alert instead.
			Phone.Do(() => Assert.Null(E(Phone.Mei).ClockEmployeeInOrOut(a => a(), Device.TopActivity)));
			Assert.Equal("AlertEnableGpsActivity", Phone.Top);
			Phone.Do(() => Device.Click("btnGotIt"));
			Assert.Contains("android.settings.LOCATION_SOURCE_SETTINGS", Device.Screen());
			Device.SetGps(true);
			// Going back from the settings screen with GPS on closes the alert and returns to the
			// scanner, after which the same call succeeds.
			Phone.Do(() => Device.Back());
			Assert.Equal("QrScannerActivity", Phone.Top);
			Assert.NotNull(E(Phone.Mei).ClockEmployeeInOrOut(a => a(), Device.TopActivity));
		}
	}
}
