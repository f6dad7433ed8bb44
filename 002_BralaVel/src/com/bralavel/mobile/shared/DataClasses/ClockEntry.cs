using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// One clock action of an employee on this device. An In entry holds the job instance and
	/// activity the employee works on from then; an Out entry holds the job instance of the time it
	/// closed. Entries wait for upload while isSynced is false.
	/// </summary>
	public class ClockEntry : TableBase
	{
		public enum ClockAction
		{
			In,
			Out
		}

		[PrimaryKey]
		public string _GUID { get; set; }
		[Ignore] public Guid GUID { get { return new Guid(_GUID); } }

		public Guid employeeGUID { get; set; }
		public ClockAction action { get; set; }
		public Guid jobInstanceGUID { get; set; }
		public Guid activityCodeGUID { get; set; }
		public Guid hashTagGUID { get; set; }
		/// <summary>Account time.</summary>
		public DateTime LocalTime { get; set; }
		/// <summary>Server-aligned UTC.</summary>
		public DateTime UtcTime { get; set; }
		/// <summary>The user who recorded the entry.</summary>
		public Guid authorityGUID { get; set; }
		public decimal? units { get; set; }
		public double? latitude { get; set; }
		public double? longitude { get; set; }
		public bool isSynced { get; set; }

		public static void UpdateUnitCount(string clockEntryGuid, decimal units)
		{
			var entry = DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE _GUID = ?", clockEntryGuid?.ToLowerInvariant()).FirstOrDefault();
			if (entry == null)
				return;
			entry.units = units;
			entry.isSynced = false;
			if (DatabaseHelper.Save(entry))
				TableBase.OnTableDataChanged();
		}

		/// <summary>
		/// Each employee's latest entry up to that account time; entries of one time keep the order
		/// they were written in.
		/// </summary>
		public static List<ClockEntry> LatestPerEmployee(DateTime accountDateTime)
		{
			return DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE LocalTime <= ? ORDER BY LocalTime, rowid", accountDateTime)
				.GroupBy(a => a.employeeGUID)
				.Select(a => a.Last())
				.ToList();
		}
	}
}
