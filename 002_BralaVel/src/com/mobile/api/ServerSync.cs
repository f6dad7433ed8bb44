using System;
using System.Collections.Generic;
using System.Linq;
using BralaVel.secure.bralavel.com.v2;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Sync;
using com.bralavel.mobile.shared.DataClasses;

namespace com.mobile.api
{
	/// <summary>
	/// Moves data between the local tables and the web service. A sync uploads what waits (SyncAll
	/// only) and then downloads the account's settings and records.
	/// </summary>
	public static class ServerSync
	{
		/// <summary>
		/// The app's key, sent with authentication.
		/// </summary>
		public const string _ApiKey = "b7c1e0d4-5a2f-4e8b-9c36-2f1d7a6e4b90";

		static readonly object _Lock = new object();

		public static class Get
		{
			/// <summary>
			/// The key for later calls; Guid.Empty when the server knows no such user. A refusal throws with the server's message.
			/// </summary>
			public static Guid ClientAuthenticationKey(string apiKey, string email, string password)
			{
				var result = BralaVelService.Authenticate(new AuthenticateRequest { ApiKey = apiKey, Email = email, Password = password }, TimeSpan.FromSeconds(30));
				return result?.AuthenticationKey ?? Guid.Empty;
			}
		}

		public static class Insert
		{
			/// <summary>
			/// Sends one job card now; true when the server took it.
			/// </summary>
			public static bool JobCard(Guid apiAuthenticationKey, JobContextPublicInfo jobCard, bool markAsSyncedOnSuccess, TimeSpan timeout)
			{
				return Upload("jobcards", "JobContext", "_IsSynced", apiAuthenticationKey, new List<JobContextPublicInfo> { jobCard }, markAsSyncedOnSuccess, timeout) > 0;
			}

			/// <summary>
			/// Sends one job instance now; true when the server took it.
			/// </summary>
			public static bool JobInstance(Guid apiAuthenticationKey, JobInstancePublicInfo jobInstance, bool markAsSyncedOnSuccess, TimeSpan timeout)
			{
				return Upload("jobinstances", "JobInstance", "_IsSynced", apiAuthenticationKey, new List<JobInstancePublicInfo> { jobInstance }, markAsSyncedOnSuccess, timeout) > 0;
			}
		}

		/// <summary>
		/// Downloads the account's settings and records.
		/// </summary>
		public static bool SyncDown(bool skipIfAlreadyUpdating, bool uploadWaitingRows, bool writeProgress, bool notifyScreens, TimeSpan timeout)
		{
			return Sync(false, skipIfAlreadyUpdating, writeProgress, notifyScreens, timeout);
		}

		/// <summary>
		/// Uploads the clock entries, jobs and errors that wait (with uploadWaitingRows), then downloads as SyncDown does.
		/// </summary>
		public static bool SyncAll(bool skipIfAlreadyUpdating, bool uploadWaitingRows, bool writeProgress, bool notifyScreens, TimeSpan timeout)
		{
			return Sync(uploadWaitingRows, skipIfAlreadyUpdating, writeProgress, notifyScreens, timeout);
		}

		/// <summary>
		/// The sending function for Error.Sync and Error.SyncUp: posts the errors and deletes each row
		/// the server took. False (never an exception) when they could not be sent.
		/// </summary>
		public static bool SendErrors(Guid apiAuthenticationKey, List<Error> errors, TimeSpan timeout)
		{
			try
			{
				var items = errors.Select(a => new ErrorInfo { Id = a._ID, Message = a._Message, StackTrace = a._StackTrace, Tags = a.Tags, Properties = a.PropertyTags }).ToList();
				var accepted = BralaVelService.Upload("errors", apiAuthenticationKey, items, timeout)?.Accepted ?? new List<string>();
				foreach (var error in errors.Where(a => accepted.Contains(a._ID.ToString())))
					error.Delete();
				return accepted.Count == errors.Count;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool SendErrors(Guid apiAuthenticationKey, List<Error> errors)
		{
			return SendErrors(apiAuthenticationKey, errors, TimeSpan.FromSeconds(15));
		}

		static bool Sync(bool upload, bool skipIfAlreadyUpdating, bool writeProgress, bool notifyScreens, TimeSpan timeout)
		{
			var key = ApplicationPreferences.AuthenticationKey;
			if (key == Guid.Empty)
				return false;

			lock (_Lock)
			{
				if (skipIfAlreadyUpdating && SyncProperties.Get.IsUpdating())
					return false;
				SyncProperties.Set.IsUpdating(true);
			}

			Action<string> progress = text => { if (writeProgress) SyncProperties.Set.ConsoleOutput(text); };
			try
			{
				if (upload)
				{
					UploadWaitingRows(key, progress, timeout);
					JobContext.SetLastSyncUp(DateTime.UtcNow.alignWithServerUtc());
				}

				progress("Downloading account");
				var sentUtc = DateTime.UtcNow;
				var data = BralaVelService.SyncDown(key, timeout);
				var receivedUtc = DateTime.UtcNow;
				StoreSettings(data, data.ServerUtcNow.ToUniversalTime() - (sentUtc + TimeSpan.FromTicks((receivedUtc - sentUtc).Ticks / 2)));
				progress("Saving records");
				StoreRecords(data);

				ApplicationPreferences.LastSuccessfullSync = DateTime.UtcNow;
				progress("Sync complete");
				if (notifyScreens)
					TableBase.OnTableDataChanged();
				return true;
			}
			catch (Exception ex)
			{
				progress("Sync failed: " + ex.Message);
				ErrorLogging.SendError(ex);
				return false;
			}
			finally
			{
				SyncProperties.Set.IsUpdating(false);
			}
		}

		static void UploadWaitingRows(Guid key, Action<string> progress, TimeSpan timeout)
		{
			var entries = DatabaseHelper.Query<ClockEntry>("SELECT * FROM ClockEntry WHERE isSynced = 0");
			if (entries.Count > 0)
			{
				progress("Uploading " + entries.Count + " clock entries");
				var items = entries.Select(a => new ClockEntryInfo
				{
					GUID = a.GUID,
					EmployeeGUID = a.employeeGUID,
					Action = a.action.ToString(),
					JobInstanceGUID = OrNull(a.jobInstanceGUID),
					ActivityCodeGUID = OrNull(a.activityCodeGUID),
					HashTagGUID = OrNull(a.hashTagGUID),
					LocalTime = a.LocalTime,
					UtcTime = a.UtcTime,
					AuthorityGUID = OrNull(a.authorityGUID),
					Units = a.units,
					Latitude = a.latitude,
					Longitude = a.longitude
				}).ToList();
				Upload("clockentries", "ClockEntry", "isSynced", key, items, true, timeout);
			}

			var jobCards = DatabaseHelper.Query<JobContext>("SELECT * FROM JobContext WHERE _IsSynced = 0");
			if (jobCards.Count > 0)
			{
				progress("Uploading " + jobCards.Count + " job cards");
				Upload("jobcards", "JobContext", "_IsSynced", key, jobCards.Select(a => a.ToPublicInfo()).ToList(), true, timeout);
			}

			var jobInstances = DatabaseHelper.Query<JobInstance>("SELECT * FROM JobInstance WHERE _IsSynced = 0");
			if (jobInstances.Count > 0)
			{
				progress("Uploading " + jobInstances.Count + " jobs");
				Upload("jobinstances", "JobInstance", "_IsSynced", key, jobInstances.Select(a => a.ToPublicInfo()).ToList(), true, timeout);
			}

			progress("Uploading errors");
			Error.SyncUp(AccountSettings.ServerClockDifference.Ticks, SendErrors, key, 10, false, timeout);
		}

		/// <summary>
		/// Uploads the items and, with mark, sets the synced column of the table's rows the server
		/// took; the count of rows changed (without mark: of items taken).
		/// </summary>
		static int Upload<T>(string kind, string table, string syncedColumn, Guid key, List<T> items, bool mark, TimeSpan timeout)
		{
			var accepted = BralaVelService.Upload(kind, key, items, timeout)?.Accepted ?? new List<string>();
			if (!mark)
				return accepted.Count;
			int changed = 0;
			foreach (var guid in accepted)
				changed += DatabaseHelper.Execute("UPDATE " + table + " SET " + syncedColumn + " = 1 WHERE _GUID = ?", guid.ToLowerInvariant());
			if (changed > 0)
				TableBase.OnTableDataChanged();
			return changed;
		}

		static Guid? OrNull(Guid guid)
		{
			return guid == Guid.Empty ? (Guid?)null : guid;
		}

		static void StoreSettings(SyncDownResult data, TimeSpan serverClockDifference)
		{
			var offset = TimeSpan.FromMinutes(data.UtcOffsetMinutes);
			AccountSettings.AccountGuid = data.AccountGUID;
			AccountSettings.UserGuid = data.UserGUID;
			AccountSettings.localDateTimeOffsetFromServerUtc = offset;
			AccountSettings.ServerClockDifference = serverClockDifference;
			AccountSettings.UserEnforceGps = data.UserEnforceGps;
			var settings = data.Settings ?? new AccountSettingsInfo();
			AccountSettings.AllowClockOutAllFeature = settings.AllowClockOutAll;
			AccountSettings.AllowJobAdditions = settings.AllowJobAdditions;
			AccountSettings.CanSeeAllActivePersons = settings.CanSeeAllActivePersons;
			ApplicationPreferences.EnforceGps = settings.EnforceGps;

			// The server's list replaces the table's rows; permission times are kept in account time.
			DatabaseHelper.Execute("DELETE FROM FeaturePermission");
			foreach (var permission in data.Permissions ?? new List<PermissionInfo>())
			{
				if (!Enum.TryParse(permission.Flag, out FeatureFlag flag))
					continue;
				DatabaseHelper.Insert(new FeaturePermission
				{
					_UserGUID = data.UserGUID.ToString(),
					_Flag = flag,
					Permission = permission.Permission,
					_ActiveFrom = DateTime.SpecifyKind(permission.ActiveFromUtc.ToUniversalTime() + offset, DateTimeKind.Unspecified)
				});
			}
		}

		static void StoreRecords(SyncDownResult data)
		{
			Merge(data.Employees, a => a.GUID, (Employee row, EmployeeInfo a) => { row._FirstName = a.FirstName; row._LastName = a.LastName; });
			Merge(data.ActivityCodes, a => a.GUID, (ActivityCode row, ActivityCodeInfo a) => row._Name = a.Name);
			Merge(data.HashTags, a => a.GUID, (HashTag row, HashTagInfo a) => row._Tag = a.Tag);
			Merge(data.JobCards, a => a.GUID, (JobContext row, JobContextPublicInfo a) => { row._Name = a.Name; row._Description = a.Description; row._IsSynced = true; },
				a => !a._IsSynced);
			Merge(data.JobInstances, a => a.GUID, (JobInstance row, JobInstancePublicInfo a) =>
				{
					row._JobContextGUID = a.JobContextGUID.ToString();
					row.jobName = a.Name;
					row.localStart = a.LocalStart;
					row.localFinish = a.LocalFinish;
					if (a.AuthorityGUID != Guid.Empty)
						row._AuthorityGUID = a.AuthorityGUID.ToString();
					row._IsSynced = true;
				},
				a => !a._IsSynced);
		}

		/// <summary>
		/// Upserts the server's items into the table T (each table keys its rows by _GUID and marks
		/// them with _IsDeleted) and marks deleted the rows it no longer lists. Rows waiting for
		/// upload (isLocalOnly) are left as they are.
		/// </summary>
		static void Merge<T, TInfo>(List<TInfo> items, Func<TInfo, Guid> infoGuid, Action<T, TInfo> apply, Func<T, bool> isLocalOnly = null) where T : new()
		{
			var guidColumn = typeof(T).GetProperty("_GUID");
			var deletedColumn = typeof(T).GetProperty("_IsDeleted");
			Func<T, string> rowGuid = row => (string)guidColumn.GetValue(row);
			isLocalOnly = isLocalOnly ?? (row => false);

			var rows = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
			foreach (var row in DatabaseHelper.Query<T>("SELECT * FROM " + typeof(T).Name))
				rows[rowGuid(row)] = row;

			var listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in items ?? new List<TInfo>())
			{
				var guid = infoGuid(item).ToString();
				listed.Add(guid);
				if (!rows.TryGetValue(guid, out var row))
				{
					row = new T();
					guidColumn.SetValue(row, guid);
				}
				else if (isLocalOnly(row))
					continue;
				apply(row, item);
				deletedColumn.SetValue(row, false);
				DatabaseHelper.Save(row);
			}

			foreach (var row in rows.Values.Where(a => !listed.Contains(rowGuid(a)) && !(bool)deletedColumn.GetValue(a) && !isLocalOnly(a)))
			{
				deletedColumn.SetValue(row, true);
				DatabaseHelper.Save(row);
			}
		}
	}
}
