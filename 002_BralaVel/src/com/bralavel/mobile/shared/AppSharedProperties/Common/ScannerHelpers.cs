/*
 * Stores and reads the scanner's current selections and its clock action as text settings. Set
 * writes each Guid through SharedProperty under a fixed key, and Get reads the same keys back
 * through AccountSettings.GetGuid, so both sides must keep the key strings identical.
 */
using com.bralavel.mobile.shared.DataClasses;
using System;

namespace com.bralavel.mobile.shared.AppSharedProperties.Common
{
	/// <summary>
	/// What the scanner has selected for the scans that follow. Guid.Empty when nothing is selected.
	/// </summary>
	public static class ScannerHelpers
	{
		public static class Get
		{
			public static Guid SelectedJobInstanceId() { return AccountSettings.GetGuid("SelectedJobInstanceId"); }
			public static Guid SelectedEmployeeId() { return AccountSettings.GetGuid("SelectedEmployeeId"); }
			public static Guid SelectedActivityCodeId() { return AccountSettings.GetGuid("SelectedActivityCodeId"); }
			public static Guid SelectedJobCardId() { return AccountSettings.GetGuid("SelectedJobCardId"); }
			public static Guid SelectedHashTagId() { return AccountSettings.GetGuid("SelectedHashTagId"); }

			public static ClockEntry.ClockAction ScannerIntent()
			{
				// An unset intent reads as "" and an unparsable one fails TryParse, so both fall
				// back to ClockAction.In.
				return Enum.TryParse(SharedProperty.GetValue("ScannerIntent", ""), out ClockEntry.ClockAction action) ? action : ClockEntry.ClockAction.In;
			}
		}

		public static class Set
		{
			public static void SelectedJobInstanceId(Guid? id) { SetGuid("SelectedJobInstanceId", id); }
			public static void SelectedEmployeeId(Guid? id) { SetGuid("SelectedEmployeeId", id); }
			public static void SelectedActivityCodeId(Guid? id) { SetGuid("SelectedActivityCodeId", id); }
			public static void SelectedJobCardId(Guid? id) { SetGuid("SelectedJobCardId", id); }
			public static void SelectedHashTagId(Guid? id) { SetGuid("SelectedHashTagId", id); }

			public static void ScannerIntent(ClockEntry.ClockAction action)
			{
				// Stored as the enum member name, which is the form Get parses back.
				SharedProperty.Set("ScannerIntent", action.ToString());
			}

			static void SetGuid(string key, Guid? id)
			{
				// Passing null clears a selection by storing Guid.Empty as text rather than
				// removing the row.
				SharedProperty.Set(key, (id ?? Guid.Empty).ToString());
			}
		}
	}
}
