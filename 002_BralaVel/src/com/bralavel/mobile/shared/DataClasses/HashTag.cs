using SQLite;
using System.Collections.Generic;

namespace com.bralavel.mobile.shared.DataClasses
{
	/// <summary>
	/// A hashtag that clock entries can carry, as the server sent it.
	/// </summary>
	public class HashTag : TableBase
	{
		[PrimaryKey]
		public string _GUID { get; set; }
		public string _Tag { get; set; }
		public bool _IsDeleted { get; set; }

		public class Find
		{
			public static List<HashTag> AllAvailable()
			{
				return DatabaseHelper.Query<HashTag>("SELECT * FROM HashTag WHERE _IsDeleted = 0 ORDER BY _Tag");
			}

			public static HashTag ByGUID(string guid)
			{
				var rows = DatabaseHelper.Query<HashTag>("SELECT * FROM HashTag WHERE _GUID = ?", guid?.ToLowerInvariant());
				return rows.Count > 0 ? rows[0] : null;
			}
		}
	}
}
