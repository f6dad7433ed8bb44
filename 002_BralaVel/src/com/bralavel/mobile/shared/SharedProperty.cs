/*
 * Settings kept as rows of a key and a text value. Set saves one row per key through
 * DatabaseHelper, and GetValue reads it back.
 */
using SQLite;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// A key/value table that holds the app's settings.
	/// </summary>
	public class SharedProperty
	{
		[PrimaryKey]
		public string _Key { get; set; }
		public string _Value { get; set; }

		public static void Set(string key, string value)
		{
			DatabaseHelper.Save(new SharedProperty { _Key = key, _Value = value });
		}

		public static string GetValue(string key, string defaultValue)
		{
			var rows = DatabaseHelper.Query<SharedProperty>("SELECT * FROM SharedProperty WHERE _Key = ?", key);
			// A missing row and a stored null both give defaultValue.
			return rows.Count > 0 && rows[0]._Value != null ? rows[0]._Value : defaultValue;
		}
	}
}
