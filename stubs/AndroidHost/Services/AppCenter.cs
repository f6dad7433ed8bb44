// Stand-in for Microsoft App Center (AppCenter, Analytics, Crashes): started services record their calls as device lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
	public static partial class AppCenter
	{
		static readonly List<Type> started = new List<Type>();

		public static void Start(string appSecret, params Type[] services)
		{
			if (string.IsNullOrWhiteSpace(appSecret))
				throw new ArgumentException("App secret is empty");
			lock (started)
				started.AddRange(services.Where(s => !started.Contains(s)));
			AndroidHost.Device.Print("appcenter: start " + string.Join(", ", services.Select(s => s.Name)));
		}

		/// <summary>
		/// Only prints the id in this stub; App Center attaches it to the events and crashes sent
		/// after the call.
		/// </summary>
		public static void SetUserId(string userId) => AndroidHost.Device.Print("appcenter: user " + userId);

		internal static bool IsStarted(Type service)
		{
			lock (started)
				return started.Contains(service);
		}

		internal static void Reset()
		{
			lock (started)
				started.Clear();
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static partial class Analytics
	{
		// Events before App Center started Analytics are dropped, as App Center does.
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			if (AppCenter.IsStarted(typeof(Analytics)))
				AndroidHost.Device.Print("analytics: " + name + (properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static partial class Crashes
	{
		public static void TrackError(Exception exception)
		{
			if (AppCenter.IsStarted(typeof(Crashes)))
				AndroidHost.Device.Print("crash: " + exception.GetType().Name + ": " + exception.Message);
		}
	}
}
