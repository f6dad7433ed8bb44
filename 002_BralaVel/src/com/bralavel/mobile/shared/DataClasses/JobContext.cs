/*
 * Maps the JobContext table through sqlite-net, converts a row to the v2 JobContextPublicInfo
 * shape, records the last upload time, and finds rows the same way ActivityCode does.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// A job card. Cards made on this device wait for upload while _IsSynced is false.
	/// </summary>
	public class JobContext : TableBase
	{
		[PrimaryKey]
		public string _GUID { get; set; }
		public string _Name { get; set; }
		public string _Description { get; set; }
		public bool _IsDeleted { get; set; }
		public bool _IsSynced { get; set; }

		public BralaVel.secure.bralavel.com.v2.JobContextPublicInfo ToPublicInfo()
		{
			// new Guid throws if _GUID is null or is not Guid text.
			return new BralaVel.secure.bralavel.com.v2.JobContextPublicInfo { GUID = new Guid(_GUID), Name = _Name, Description = _Description };
		}

		public static void SetLastSyncUp(DateTime utc)
		{
			// Stored as the tick count of the given time (100-nanosecond units), in the settings
			// table under a fixed key.
			SharedProperty.Set("JobContextLastSyncUp", utc.Ticks.ToString());
		}

		public class Find
		{
			public static List<JobContext> AllAvailable()
			{
				return DatabaseHelper.Query<JobContext>("SELECT * FROM JobContext WHERE _IsDeleted = 0 ORDER BY _Name");
			}

			public static JobContext ByGUID(string guid)
			{
				var rows = DatabaseHelper.Query<JobContext>("SELECT * FROM JobContext WHERE _GUID = ?", guid?.ToLowerInvariant());
				return rows.Count > 0 ? rows[0] : null;
			}
		}
	}
}
