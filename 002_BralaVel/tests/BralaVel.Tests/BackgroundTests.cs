/*
 * Exercises the app's background side on a freshly logged-in device: scheduled workers, cleanup of
 * old clock entries, a repeated push notification, push token registration and upload of stored
 * errors. Each test reads what the phone and the shared server printed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using Xunit;

namespace BralaVel.Tests
{
	[Collection("phone")]
	public class BackgroundTests
	{
		readonly Server server;

		public BackgroundTests(Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// Counts literal occurrences. Regex.Escape keeps characters such as the dots in an address
		/// from acting as pattern syntax.
		/// </summary>
		static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

		[Fact]
		public void BothWorkersAreEnqueuedAndSucceed()
		{
			Phone.LogIn();
			// The services start 10 s after the login.
			Phone.WaitFor(() => { Device.ListWork(); return Phone.Printed.Contains("work: BackgroundDataRefreshWorker every 60 min"); });
			// 10080 minutes is 7 × 24 × 60, a weekly cleanup next to the hourly refresh.
			Assert.Contains("work: BackgroundDatabaseCleanupWorker every 10080 min", Phone.Printed);
			// The count is taken before the workers run, so the final check proves that the two
			// runs together add exactly one sync.
			var syncs = Count(server.Printed, "sync: user@example.com");
			Phone.Do(() => Device.RunWork("BackgroundDataRefreshWorker"));
			Phone.Do(() => Device.RunWork("BackgroundDatabaseCleanupWorker"));
			Assert.Contains("work: BackgroundDataRefreshWorker Success", Phone.Printed);
			Assert.Contains("work: BackgroundDatabaseCleanupWorker Success", Phone.Printed);
			Assert.Equal(syncs + 1, Count(server.Printed, "sync: user@example.com"));
		}

		[Fact]
		public void CleanupDeletesOldSyncedRowsButKeepsEachEmployeesLatest()
		{
			Phone.LogIn();
			var old = DateTime.UtcNow.AddDays(-30);
			ClockEntry Entry(string employee, int minutes, bool synced) => new ClockEntry
			{
				_GUID = Guid.NewGuid().ToString(), employeeGUID = new Guid(employee), action = ClockEntry.ClockAction.In,
				LocalTime = old.AddMinutes(minutes), UtcTime = old.AddMinutes(minutes), isSynced = synced
			};
			// All rows are 30 days old, past the 7-day limit. The first employee's earlier synced
			// row is not her latest, so it goes, while her second row is her latest and stays. The
			// second employee's unsynced row stays, and his synced row is his latest. Only rows[0]
			// is deleted.
			var rows = new[] { Entry(Phone.Aroha, 0, true), Entry(Phone.Aroha, 1, true), Entry(Phone.Ben, 0, false), Entry(Phone.Ben, 1, true) };
			foreach (var row in rows)
				DatabaseHelper.Insert(row);

			DatabaseHelper.Vacuum(TimeSpan.FromDays(7));

			var left = DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry").Select(a => a._GUID).ToList();
			Assert.Equal(new[] { rows[1]._GUID, rows[2]._GUID, rows[3]._GUID }.OrderBy(a => a), left.OrderBy(a => a));
		}

		[Fact]
		public void TheSameNotificationTwiceInARowShowsOnce()
		{
			Phone.LogIn();
			const string json = "&#123;&#34;title&#34;:&#34;Hello&#34;,&#34;message&#34;:&#34;Rain at 3pm&#34;&#125;";
			Phone.Do(() => Device.PushData("data", json));
			Assert.Equal("CustomMessageActivity", Phone.Top);
			Phone.Do(() => Device.Back());
			// The second identical push must print nothing new and leave the scanner on top rather
			// than another message screen.
			Phone.Do(() => Device.PushData("data", json));
			Assert.Equal(1, Count(Phone.Printed, "notification: Hello Rain at 3pm"));
			Assert.Equal("QrScannerActivity", Phone.Top);
		}

		[Fact]
		public void TokenRegistersWithTheAccountAndUserGuids()
		{
			Phone.LogIn();
			Phone.Do(() => Device.NewToken("abc"));
			Phone.WaitFor(() => Phone.Printed.Contains("hub: abc " + AccountSettings.AccountGuid + "," + AccountSettings.UserGuid));
		}

		[Fact]
		public void AStoredErrorIsUploadedOnTheNextSyncAndDeleted()
		{
			Phone.LogIn();
			// The random suffix keeps the server-log check from matching errors sent by other
			// tests, since one server serves the whole collection.
			var message = "Broken " + Guid.NewGuid().ToString("N");
			ErrorLogging.SendError(new InvalidOperationException(message), false);
			Assert.Contains("crash: ", Phone.Printed);
			Assert.Single(Error.Find.All());

			Phone.Do(() => Device.RunWork("BackgroundDataRefreshWorker"));

			Assert.Contains("upload: errors 1 \"" + message + "\"", server.Printed);
			Assert.Empty(Error.Find.All());
		}
	}
}
