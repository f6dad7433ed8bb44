/*
 * Maps the ActivityCode table through sqlite-net and looks rows up. It can list all rows not
 * marked deleted, ordered by name, or fetch a single row by its GUID text.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// An activity that employees clock time against, as the server sent it.
	/// </summary>
	public class ActivityCode : TableBase
	{
		[PrimaryKey]
		public string _GUID { get; set; }
		public string _Name { get; set; }
		public bool _IsDeleted { get; set; }

		[Ignore] public string Name { get { return _Name; } }
		/// <summary>
		/// [Ignore] keeps these properties out of the table columns. GUID parses _GUID on each read
		/// and throws if the text is not a Guid.
		/// </summary>
		[Ignore] public Guid GUID { get { return new Guid(_GUID); } }

		public class Find
		{
			public static List<ActivityCode> AllAvailable()
			{
				return DatabaseHelper.Query<ActivityCode>("SELECT * FROM ActivityCode WHERE _IsDeleted = 0 ORDER BY _Name");
			}

			public static ActivityCode ByGUID(string guid)
			{
				var rows = DatabaseHelper.Query<ActivityCode>("SELECT * FROM ActivityCode WHERE _GUID = ?", guid?.ToLowerInvariant());
				return rows.Count > 0 ? rows[0] : null;
			}
		}
	}
}
