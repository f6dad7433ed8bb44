using System;
using System.Globalization;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// The logged-in user's account, as the server's sync sent it. Stored in SharedProperty.
	/// </summary>
	public static class AccountSettings
	{
		public static bool IsLoggedIn()
		{
			return ApplicationPreferences.AuthenticationKey != Guid.Empty;
		}

		public static Guid UserGuid
		{
			get { return GetGuid("UserGuid"); }
			set { SharedProperty.Set("UserGuid", value.ToString()); }
		}

		public static Guid AccountGuid
		{
			get { return GetGuid("AccountGuid"); }
			set { SharedProperty.Set("AccountGuid", value.ToString()); }
		}

		/// <summary>
		/// The account's local time now: server-aligned UTC plus the account's offset.
		/// </summary>
		public static DateTime AccountDateTime
		{
			get { return DateTime.SpecifyKind(DateTime.UtcNow.alignWithServerUtc() + localDateTimeOffsetFromServerUtc, DateTimeKind.Unspecified); }
		}

		public static TimeSpan localDateTimeOffsetFromServerUtc
		{
			get { return GetTimeSpan("localDateTimeOffsetFromServerUtc"); }
			set { SharedProperty.Set("localDateTimeOffsetFromServerUtc", value.Ticks.ToString()); }
		}

		/// <summary>
		/// The server's UTC clock less this device's.
		/// </summary>
		public static TimeSpan ServerClockDifference
		{
			get { return GetTimeSpan("ServerClockDifference"); }
			set { SharedProperty.Set("ServerClockDifference", value.Ticks.ToString()); }
		}

		public static bool UserEnforceGps
		{
			get { return GetBool("UserEnforceGps"); }
			set { SharedProperty.Set("UserEnforceGps", value.ToString()); }
		}

		public static bool AllowClockOutAllFeature
		{
			get { return GetBool("AllowClockOutAllFeature"); }
			set { SharedProperty.Set("AllowClockOutAllFeature", value.ToString()); }
		}

		public static bool AllowJobAdditions
		{
			get { return GetBool("AllowJobAdditions"); }
			set { SharedProperty.Set("AllowJobAdditions", value.ToString()); }
		}

		public static bool CanSeeAllActivePersons
		{
			get { return GetBool("CanSeeAllActivePersons"); }
			set { SharedProperty.Set("CanSeeAllActivePersons", value.ToString()); }
		}

		internal static Guid GetGuid(string key)
		{
			return Guid.TryParse(SharedProperty.GetValue(key, ""), out var value) ? value : Guid.Empty;
		}

		internal static bool GetBool(string key)
		{
			return bool.TryParse(SharedProperty.GetValue(key, ""), out var value) && value;
		}

		static TimeSpan GetTimeSpan(string key)
		{
			return TimeSpan.FromTicks(long.TryParse(SharedProperty.GetValue(key, "0"), out var ticks) ? ticks : 0);
		}
	}

	/// <summary>
	/// This device's own preferences. Stored in SharedProperty.
	/// </summary>
	public static class ApplicationPreferences
	{
		public static string Email
		{
			get { return SharedProperty.GetValue("Email", ""); }
			set { SharedProperty.Set("Email", value); }
		}

		public static Guid AuthenticationKey
		{
			get { return AccountSettings.GetGuid("AuthenticationKey"); }
			set { SharedProperty.Set("AuthenticationKey", value.ToString()); }
		}

		/// <summary>
		/// UTC; DateTime.MinValue before the first successful sync.
		/// </summary>
		public static DateTime LastSuccessfullSync
		{
			get { return new DateTime(long.TryParse(SharedProperty.GetValue("LastSuccessfullSync", "0"), out var ticks) ? ticks : 0, DateTimeKind.Utc); }
			set { SharedProperty.Set("LastSuccessfullSync", value.Ticks.ToString()); }
		}

		public static bool EnforceGps
		{
			get { return AccountSettings.GetBool("EnforceGps"); }
			set { SharedProperty.Set("EnforceGps", value.ToString()); }
		}

		/// <summary>
		/// The account or the user demands a location with each clock action.
		/// </summary>
		public static bool IsLocationRequiredToClockIn()
		{
			return EnforceGps || AccountSettings.UserEnforceGps;
		}
	}

	public static class DateTimeExtensionMethods
	{
		/// <summary>
		/// Shifts a time of this device's clock by the stored difference to the server's clock.
		/// </summary>
		public static DateTime alignWithServerUtc(this DateTime dateTime)
		{
			return dateTime + AccountSettings.ServerClockDifference;
		}

		public static bool IsDecimal(this string text)
		{
			return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
		}
	}
}
