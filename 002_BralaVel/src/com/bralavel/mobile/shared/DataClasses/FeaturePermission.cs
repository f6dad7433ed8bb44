using BralaVel.secure.bralavel.com.v2;
using SQLite;
using System;
using System.Linq;

namespace com.bralavel.mobile.shared.DataClasses
{
	public enum FeatureFlag
	{
		AddRecords
	}

	/// <summary>
	/// What a user may do with a feature, from a time on (account time), as the server sent it.
	/// </summary>
	public class FeaturePermission : TableBase
	{
		[PrimaryKey, AutoIncrement]
		public int _ID { get; set; }
		public string _UserGUID { get; set; }
		public FeatureFlag _Flag { get; set; }
		public PermissionFlag Permission { get; set; }
		public DateTime _ActiveFrom { get; set; }
		public DateTime? _ActiveTo { get; set; }

		public class Find
		{
			/// <summary>
			/// The current user's permission for the flag at that time, the latest to start; null when none.
			/// </summary>
			public static FeaturePermission ActivePermission(FeatureFlag flag, DateTime accountDateTime)
			{
				return DatabaseHelper.Query<FeaturePermission>("SELECT * FROM FeaturePermission WHERE _UserGUID = ? AND _Flag = ?",
						AccountSettings.UserGuid.ToString(), (int)flag)
					.Where(a => a._ActiveFrom <= accountDateTime && (a._ActiveTo == null || a._ActiveTo > accountDateTime))
					.OrderByDescending(a => a._ActiveFrom)
					.FirstOrDefault();
			}
		}
	}
}
