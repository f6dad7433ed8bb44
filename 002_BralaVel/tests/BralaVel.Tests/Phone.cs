/*
 * Server starts the server program on a free local port once per test collection and gathers its
 * console output. Phone drives the AndroidHost Device through boot, login and polling helpers.
 * Phone keeps static state (Output and the single Device), so tests must run one after another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using AndroidHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BralaVel.Tests
{
	/// <summary>
	/// The server stand-in on a free port with its sample seed, for all tests.
	/// </summary>
	public sealed class Server : IDisposable
	{
		readonly Process process;
		public readonly string Url;

		public Server()
		{
			var root = AppContext.BaseDirectory;
			// TrimEnd('/') matters because GetDirectoryName of a path ending in '/' returns that
			// same folder, so without it the walk would not move up.
			while (!File.Exists(Path.Combine(root, "BralaVel.slnx")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			var dll = Directory.GetFiles(Path.Combine(root, "stubs/BralaVelServer/bin"), "BralaVelServer.dll", SearchOption.AllDirectories).First();
			// Port 0 asks the OS for any free port. The listener is then stopped so the server
			// process can bind that number.
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port;
			process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --seed \"{Path.Combine(root, "stubs/BralaVelServer/seed.json")}\"") { RedirectStandardOutput = true });
			// Output arrives on a background thread, so both these writes and Printed lock Log.
			process.OutputDataReceived += (s, e) => { lock (Log) Log.WriteLine(e.Data); };
			process.BeginOutputReadLine();
			// Waits up to 100 × 100 ms, about 10 s, for the server to accept a connection. After
			// that the constructor returns without an error.
			for (var i = 0; i < 100; i++)
			{
				try { new TcpClient("127.0.0.1", port).Dispose(); break; }
				catch (SocketException) { System.Threading.Thread.Sleep(100); }
			}
			Environment.SetEnvironmentVariable("BRALAVEL_SERVER_URL", Url);
		}

		/// <summary>
		/// Field initialisers run before the constructor body, so Log exists before the handler
		/// that uses it is attached.
		/// </summary>
		public readonly StringWriter Log = new StringWriter();

		public string Printed { get { lock (Log) return Log.ToString(); } }

		public void Dispose()
		{
			process.Kill();
		}
	}

	[CollectionDefinition("phone")]
	public class PhoneCollection : ICollectionFixture<Server> { }

	/// <summary>
	/// Drives the app through the device's API, as the device console does.
	/// </summary>
	public static class Phone
	{
		public const string Aroha = "e0000000-0000-4000-8000-000000000001";
		public const string Ben = "e0000000-0000-4000-8000-000000000002";
		public const string Mei = "e0000000-0000-4000-8000-000000000003";
		public const string NorthJob = "10000000-0000-4000-8000-000000000001";
		public const string NorthBlockCard = "f0000000-0000-4000-8000-000000000001";
		public const string Rain = "d0000000-0000-4000-8000-000000000001";

		public static StringWriter Output;

		public static string Printed { get { return Output.ToString(); } }

		/// <summary>
		/// Boots the app on a new data folder and launches it.
		/// </summary>
		public static void Launch()
		{
			Output = new StringWriter();
			Device.Out = Output;
			// A new temp folder per boot gives every test an empty database and a fresh Printed
			// log.
			Device.Boot(typeof(BralaVel.Resource).Assembly, Path.Combine(Path.GetTempPath(), "bralavel-test-" + Guid.NewGuid().ToString("N")));
			Device.Launch();
			Device.RunUntilIdle();
		}

		public static string Top { get { return Device.TopActivity?.GetType().Name; } }

		public static void WaitFor(Func<bool> condition)
		{
			// Polls up to 100 times at 0.1 s, then asserts once more with the screen text as the
			// failure message.
			for (var i = 0; i < 100 && !condition(); i++)
				Device.Wait(0.1);
			Assert.True(condition(), Device.Screen());
		}

		public static void Do(Action action)
		{
			action();
			Device.RunUntilIdle();
		}

		/// <summary>
		/// Logs the sample user in, walks through the walkthrough and waits for the scanner.
		/// </summary>
		public static void LogIn()
		{
			Launch();
			Do(() => Device.Type("txtEmail", "user@example.com"));
			Do(() => Device.Type("txtPassword", "secret"));
			Do(() => Device.Click("btnLogin"));
			WaitFor(() => Top == "WalkthroughActivity");
			Device.Grant("camera");
			while (Top == "WalkthroughActivity")
				Do(() => Device.Click("buttonNext"));
			WaitFor(() => Top == "QrScannerActivity" && !com.bralavel.mobile.shared.AppSharedProperties.Sync.SyncProperties.Get.IsUpdating());
		}
	}
}
