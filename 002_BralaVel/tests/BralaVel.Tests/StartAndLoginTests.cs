/*
 * Drives the app's start and login flow from xUnit tests on the host Device. A first launch shows
 * the login screen. A login stores the account state, and a new boot on the same data opens the
 * scanner. A load screen that was left opens nothing later, and each refused login shows its
 * message and stays logged out.
 */
using AndroidHost;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using Xunit;

namespace BralaVel.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, which the static Device state that they
	/// all share needs.
	/// </summary>
	[Collection("phone")]
	public class StartAndLoginTests
	{
		[Fact]
		public void FirstStartShowsTheLoginScreen()
		{
			Phone.Launch();

			var screen = Device.Screen();
			Assert.StartsWith("GetStartedLogin", screen);
			Assert.Contains("txtEmail", screen);
			Assert.Contains("btnLogin", screen);
			Assert.Contains("appcenter: start Analytics, Crashes", Phone.Printed);
		}

		[Fact]
		public void LoginSyncsTheAccountAndOpensTheScanner()
		{
			Phone.LogIn();

			Assert.True(AccountSettings.IsLoggedIn());
			Assert.Equal(3, Employee.Find.AllAvailable().Count);
			Assert.Single(JobInstance.Find.AllLocalRunningJobs(AccountSettings.UserGuid.ToString()));
			Assert.Equal(System.TimeSpan.FromMinutes(720), AccountSettings.localDateTimeOffsetFromServerUtc);
			Assert.Equal(BralaVel.secure.bralavel.com.v2.PermissionFlag.Adjust, FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime).Permission);

			// A new start on the same data goes straight to the scanner.
			Device.Boot(typeof(BralaVel.Resource).Assembly, Device.DataDir);
			// Boot clears the host's stack, queue and permissions in memory but reloads the
			// permission answers from the data folder. Only what was saved there carries over into
			// this launch.
			Phone.Do(Device.Launch);
			Assert.Equal("QrScannerActivity", Phone.Top);
		}

		[Fact]
		public void LeftLoadScreenOpensNothingLater()
		{
			Phone.Launch();
			Phone.Do(() => Device.Start("InitLoadScreen", new System.Collections.Generic.Dictionary<string, string>()));
			Assert.Equal("InitLoadScreen", Phone.Top);
			Phone.Do(() => Device.Start("CustomMessageActivity", new System.Collections.Generic.Dictionary<string, string>()));
			// Waiting 11 seconds keeps running the queue, so anything the left load screen still
			// posts in that time gets its turn before the top screen is checked.
			Device.Wait(11);
			Assert.Equal("CustomMessageActivity", Phone.Top);
		}

		[Theory]
		[InlineData("user@example.com", "", "Password required")]
		[InlineData("user@example.com", "wrong", "Login failed")]
		[InlineData("nobody@example.com", "secret", "Login failed")]
		public void RefusedLoginShowsItsMessage(string email, string password, string title)
		{
			Phone.Launch();
			Phone.Do(() => Device.Type("txtEmail", email));
			Phone.Do(() => Device.Type("txtPassword", password));
			Phone.Do(() => Device.Click("btnLogin"));

			Phone.WaitFor(() => Phone.Top == "CustomMessageActivity");
			Assert.Contains(title, Device.Screen());
			Assert.False(AccountSettings.IsLoggedIn());
		}
	}
}
