/*
 * Scanner scenarios on a logged-in device: badges by camera or NFC, the clock-out mode toggle, job
 * cards, the green screen, entry upload, permissions and unknown scans. Results are read back from
 * the local ClockEntry table and from the device screen.
 */
using System;
using System.Collections.Generic;
using AndroidHost;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using Xunit;

namespace BralaVel.Tests
{
	[Collection("phone")]
	public class ScannerTests
	{
		const string GreenCode = "6043fdf0-c615-453c-813d-58e6afe8c243";

		readonly Server server;

		public ScannerTests(Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// Logged in on the scanner with a hashtag chosen, so a clock-in scan needs no picker.
		/// </summary>
		static void OnScanner()
		{
			Phone.LogIn();
			ScannerHelpers.Set.SelectedHashTagId(new Guid(Phone.Rain));
		}

		static void Camera(string text) => Phone.Do(() => Device.SeeQrCode(text));

		static void Nfc(string text) => Phone.Do(() => Device.TouchNfc(text));

		/// <summary>
		/// The employee's newest clock entry on the device as of the account's current time, used
		/// to see which action a scan recorded.
		/// </summary>
		static ClockEntry Latest(string employee) => Employee.Find.ByGUID(employee).MostRecentClockEntryOnDevice(AccountSettings.AccountDateTime);

		static int EntryCount() => DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry").Count;

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void BadgeClocksIn(bool byNfc)
		{
			OnScanner();
			if (byNfc)
				Nfc(Phone.Ben);
			else
				Camera(Phone.Ben);

			Assert.Equal("EmployeeScanSuccessActivity", Phone.Top);
			Assert.Contains("Ben Carter clocked in", Device.Screen());
			Assert.Equal(ClockEntry.ClockAction.In, Latest(Phone.Ben).action);
		}

		[Fact]
		public void ModeOutClocksOut()
		{
			OnScanner();
			Camera(Phone.Aroha);
			Phone.Do(Device.Back);
			// buttonMode switches the scanner from clocking in to clocking out for the following
			// scans.
			Phone.Do(() => Device.Click("buttonMode"));
			Camera(Phone.Aroha);

			Assert.Contains("Aroha Ngata clocked out", Device.Screen());
			Assert.Equal(ClockEntry.ClockAction.Out, Latest(Phone.Aroha).action);
		}

		[Theory]
		[InlineData("12", "1 workers clocked out with units recorded")]
		[InlineData("abc", "Not A Number")]
		public void JobCardClocksInOnItsJobAndClockOutAsksUnits(string units, string shown)
		{
			OnScanner();
			// Scanning the job card first makes the next badge scan clock that worker in on the
			// card's job.
			Camera(Phone.NorthBlockCard);
			Camera(Phone.Mei);
			Assert.Equal(new Guid(Phone.NorthJob), Latest(Phone.Mei).jobInstanceGUID);

			Phone.Do(Device.Back);
			Phone.Do(() => Device.Click("buttonMode"));
			Camera(Phone.Mei);
			Assert.Equal("CollectDataForClockOutActivity", Phone.Top);
			Phone.Do(() => Device.Type("textViewUnitCount", units));
			Phone.Do(() => Device.Click("ButtonOK"));

			Assert.Contains(shown, Device.Screen());
			// "abc" shows the not-a-number message and leaves units null, while "12" is stored as
			// 12.
			Assert.Equal(units == "12" ? 12m : (decimal?)null, Latest(Phone.Mei).units);
		}

		[Fact]
		public void GreenScreenClocksInUnderItsActivityCode()
		{
			OnScanner();
			// Started with no extras, the green screen still clocks the next badge in under its
			// own activity code and beeps.
			Phone.Do(() => Device.Start("ActivityCodeGreenScreen", new Dictionary<string, string>()));
			Nfc(Phone.Ben);
			Assert.Equal(new Guid(GreenCode), Latest(Phone.Ben).activityCodeGUID);
			Assert.Contains("beep", Phone.Printed);
		}

		[Fact]
		public void RefreshWorkerUploadsTheEntries()
		{
			OnScanner();
			Camera(Phone.Aroha);
			var entry = Latest(Phone.Aroha);
			// The worker skips a sync within 5 minutes of the last one (the login's).
			ApplicationPreferences.LastSuccessfullSync = DateTime.UtcNow.AddHours(-1);
			Phone.Do(() => Device.RunWork("BackgroundDataRefreshWorker"));

			// Polled rather than asserted once. The entry's GUID showing up in the server log
			// proves it was sent, after which the local row is marked synced.
			Phone.WaitFor(() => server.Printed.Contains(entry._GUID));
			Assert.Contains("upload: clockentries", server.Printed);
			Assert.True(Latest(Phone.Aroha).isSynced);
		}

		[Fact]
		public void AddRecordsNoAccessRefusesAndWritesNothing()
		{
			OnScanner();
			var permission = FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime);
			// Only the active AddRecords permission is set to NoAccess. The scan must show the
			// CLOCKING_PERMISSION_NOT_GRANTED text and write no entry.
			permission.Permission = BralaVel.secure.bralavel.com.v2.PermissionFlag.NoAccess;
			DatabaseHelper.Save(permission);
			Camera(Phone.Aroha);

			Assert.Contains("You do not have permission to clock employees in or out.", Device.Screen());
			Assert.Equal(0, EntryCount());
		}

		[Theory]
		[InlineData("99999999-0000-4000-8000-000000000001")]
		[InlineData("hello")]
		public void UnknownTextChangesNothing(string text)
		{
			OnScanner();
			Camera(text);

			Assert.Equal("QrScannerActivity", Phone.Top);
			Assert.Equal(0, EntryCount());
			Assert.Equal(Guid.Empty, ScannerHelpers.Get.SelectedJobInstanceId());
		}
	}
}
