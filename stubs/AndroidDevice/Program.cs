// The device console: reads the commands listed in the README from standard input and plays the phone for the app (stand-in for a real Android device).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidHost;

namespace AndroidDevice
{
	/// <summary>
	/// Boots the device with the app assembly and a data folder (a fresh temporary one unless
	/// --data names one), then reads commands line by line. Each command goes through Run and the
	/// UI queue is drained. The screen is printed only when it changed or on "screen". Listed
	/// exception types print an error and reading goes on.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			var dataDir = Path.Combine(Path.GetTempPath(), "bralavel-" + Guid.NewGuid().ToString("N"));
			for (var i = 0; i < args.Length; i++)
				if (args[i] == "--data" && i + 1 < args.Length)
					dataDir = args[++i];
			Device.Boot(Assembly.Load("BralaVel"), dataDir);
			Device.RunUntilIdle();
			string shown = null;
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Device.Print("> " + line);
				var parts = line.Split(' ', 2);
				var cmd = parts[0];
				var rest = parts.Length > 1 ? parts[1].Trim() : "";
				var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (cmd == "quit")
					break;
				try
				{
					Run(cmd, rest, words);
					Device.RunUntilIdle();
				}
				catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is IndexOutOfRangeException || ex is FormatException)
				{
					Device.Print("error: " + ex.Message);
					continue;
				}
				var screen = Device.Screen();
				if (cmd == "screen" || screen != shown)
					Device.Print(screen);
				shown = screen;
			}
			return 0;
		}

		static void Run(string cmd, string rest, string[] words)
		{
			switch (cmd)
			{
				case "launch":
					Device.Launch();
					break;
				case "start":
					Device.Start(words[0], words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv.Length > 1 ? kv[1] : ""));
					break;
				case "screen":
					break;
				case "click":
					Device.Click(words[0]);
					break;
				case "type":
					Device.Type(words[0], rest.Length > words[0].Length ? rest.Substring(words[0].Length + 1) : "");
					break;
				case "item":
					Device.Item(words[0], int.Parse(words[1]));
					break;
				case "swipe":
					Device.Swipe(words[0], words[1], int.Parse(words[2]));
					break;
				case "back":
					Device.Back();
					break;
				case "menu":
					Device.Menu();
					break;
				case "grant":
					Device.Grant(words[0]);
					break;
				case "deny":
					Device.Deny(words[0]);
					break;
				case "camera":
					Device.SeeQrCode(rest);
					break;
				case "nfc":
					Device.TouchNfc(rest.Length > 0 ? rest : null);
					break;
				case "gps":
					Device.SetGps(words[0] == "on");
					break;
				case "push":
					Device.PushData(words[0], rest.Substring(words[0].Length).Trim());
					break;
				case "token":
					Device.NewToken(rest);
					break;
				case "work":
					if (words.Length == 0)
						Device.ListWork();
					else
						Device.RunWork(words[0]);
					break;
				case "wait":
					Device.Wait(double.Parse(words[0], CultureInfo.InvariantCulture));
					break;
				default:
					throw new ArgumentException("unknown command " + cmd);
			}
		}
	}
}
