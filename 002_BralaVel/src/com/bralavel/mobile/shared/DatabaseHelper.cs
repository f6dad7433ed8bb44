using Android.App;
using com.bralavel.mobile.shared.DataClasses;
using InterceptCustomLocalized;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// The one SQLite file in the app's files folder. Every table reads and writes through here.
	/// </summary>
	public static class DatabaseHelper
	{
		static readonly object _Lock = new object();
		static SQLiteConnection _Connection;
		static string _Path;

		static readonly Type[] Tables = { typeof(SharedProperty), typeof(Error), typeof(Employee), typeof(ActivityCode), typeof(HashTag),
			typeof(JobContext), typeof(JobInstance), typeof(ClockEntry), typeof(FeaturePermission) };

		/// <summary>
		/// Opens the file again when the files folder changed (a new data folder).
		/// </summary>
		static SQLiteConnection Connection
		{
			get
			{
				var path = System.IO.Path.Combine(Application.Context.FilesDir.AbsolutePath, "bralavel.db3");
				if (_Connection == null || _Path != path)
				{
					_Connection?.Close();
					_Connection = new SQLiteConnection(path);
					_Path = path;
				}
				return _Connection;
			}
		}

		static T Run<T>(Func<SQLiteConnection, T> action)
		{
			lock (_Lock)
				return action(Connection);
		}

		public static void ValidateSchema(Action onSuccess, Action<Exception> onFail)
		{
			try
			{
				UpdateSchema();
			}
			catch (Exception ex)
			{
				onFail(ex);
				return;
			}
			onSuccess();
		}

		static void UpdateSchema()
		{
			Run(c => { foreach (var table in Tables) c.CreateTable(table); return true; });
		}

		public static bool Insert(object row)
		{
			return row != null && Run(c => c.Insert(row)) > 0;
		}

		/// <summary>
		/// Updates the row with the same primary key, or inserts it when there is none.
		/// </summary>
		public static bool Save(object row)
		{
			return row != null && Run(c => c.Update(row) > 0 || c.Insert(row) > 0);
		}

		public static bool Delete(object row)
		{
			return row != null && Run(c => c.Delete(row)) > 0;
		}

		public static List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			return Run(c => c.Query<T>(sql, args));
		}

		public static int Execute(string sql, params object[] args)
		{
			return Run(c => c.Execute(sql, args));
		}

		/// <summary>
		/// Updates the schema when the app's version code differs from the stored one, and tells the
		/// application when it rose.
		/// </summary>
		public static void CheckAppVersionAndUpdateDatabaseAccordingly()
		{
			var newVersionCode = DeviceInfo.GetBuildVersionCode();
			var oldVersionCode = SharedProperty.GetValue("AppVersionCode", "0");
			if (newVersionCode == oldVersionCode)
				return;

			UpdateSchema();
			SharedProperty.Set("AppVersionCode", newVersionCode);
			if (long.TryParse(newVersionCode, out var newCode) && long.TryParse(oldVersionCode, out var oldCode) && newCode > oldCode)
				((GlobalApplication)Application.Context).OnApplicationVersionIncreased(oldVersionCode, newVersionCode);
		}

		/// <summary>
		/// Deletes synced rows older than the span (keeping each employee's latest clock entry, which
		/// holds its state) and compacts the file.
		/// </summary>
		public static void Vacuum(TimeSpan olderThan)
		{
			var utcLimit = DateTime.UtcNow.alignWithServerUtc() - olderThan;
			var latest = ClockEntry.LatestPerEmployee(DateTime.MaxValue).Select(a => a._GUID).ToList();
			foreach (var entry in Query<ClockEntry>("SELECT * FROM ClockEntry WHERE isSynced = 1 AND UtcTime < ?", utcLimit))
				if (!latest.Contains(entry._GUID))
					Delete(entry);
			Execute("DELETE FROM JobInstance WHERE _IsSynced = 1 AND localFinish >= localStart AND localFinish < ?", AccountSettings.AccountDateTime - olderThan);
			Execute("VACUUM");
			TableBase.OnTableDataChanged();
		}
	}
}
