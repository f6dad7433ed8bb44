/*
 * Maps a SQLite table of logged errors, each with message, stack trace and JSON-encoded tags and
 * properties. Static and instance methods insert and delete rows and raise a shared change event
 * when the database call reports success. Sync sends one entry on its own thread. SyncUp sends up
 * to ten stored rows through a caller-supplied upload function. Find holds the queries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static com.bralavel.mobile.shared.DataClasses.User;

namespace com.bralavel.mobile.shared.DataClasses
{
	public class Error : TableBase
	{


		/// <summary>
		/// The database assigns this id on insert, and Delete and Find.ById rely on it.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public int _ID { get; set; }

		public string _StackTrace { get; set; }
		public string _Message { get; set; }
		public string _TagsJson { get; set; }
		public string _PropertiesJson { get; set; }



		/// <summary>
		/// The change event is raised only when the insert reports success.
		/// </summary>
		public static void Insert(Error _error)
		{
			if (DatabaseHelper.Insert(_error))
				TableBase.OnTableDataChanged();
		}

		/// <summary>
		/// Deletes the row re-fetched by id, not this instance.
		/// </summary>
		public void Delete()
		{
			if (DatabaseHelper.Delete(Find.ById(this._ID.ToString())))
				TableBase.OnTableDataChanged();
		}


		/// <summary>
		/// Each get deserializes a new list, so editing the returned list does not change the
		/// stored JSON unless it is assigned back. A null JSON value yields an empty list.
		/// </summary>
		[SQLite.Ignore] public List<string> Tags
		{
			get
			{
				if (this._TagsJson == null)
					return new List<string>();
				else
					return Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(this._TagsJson);

			}
			set
			{
				this._TagsJson = Newtonsoft.Json.JsonConvert.SerializeObject(value);
			}
		}

		[SQLite.Ignore] public List<BralaVel.secure.bralavel.com.v2.Prop> PropertyTags
		{
			get
			{
				if (this._PropertiesJson == null)
					return new List<BralaVel.secure.bralavel.com.v2.Prop>();
				else
					return Newtonsoft.Json.JsonConvert.DeserializeObject<List<BralaVel.secure.bralavel.com.v2.Prop>>(this._PropertiesJson);
			}
			set
			{
				this._PropertiesJson = Newtonsoft.Json.JsonConvert.SerializeObject(value);
			}
		}





		/// <summary>
		/// An empty key returns at once. Otherwise the upload runs on a new thread and any
		/// exception there is swallowed, so the caller gets no result.
		/// </summary>
		public void Sync(Func<Guid, List<Error>, bool> sendErrorsEntriesToWebService, Guid apiAuthenticationKey)
		{
			if (apiAuthenticationKey == Guid.Empty)
				return;

			var uploadThread = new System.Threading.Thread(() =>
			{
				try
				{
					var _errorEntries = new List<Error>();
					_errorEntries.Add(this);




					if (_errorEntries != null && _errorEntries.Count > 0)
					{
						sendErrorsEntriesToWebService(apiAuthenticationKey, _errorEntries);
					}
				}
				catch (Exception ex)
				{

				}
			});
			uploadThread.Start();
		}






		/// <summary>
		/// Sends at most ten rows per call, so with 25 stored the first 10 go. The return is false
		/// only when reading or sending throws.
		/// </summary>
		public static bool SyncUp(long serverUtcOffsetInTicks, Func<Guid, List<Error>, TimeSpan, bool> sendErrorsEntriesToWebService, Guid apiAuthenticationKey, long pageSize, bool spawnNewThreading, TimeSpan connectionTimeout)
		{
			bool _successfullyUploaded = true;

			try
			{
				var _errorEntries = Error.Find.All();

				if (_errorEntries != null && _errorEntries.Count > 0)
				{
					_errorEntries = _errorEntries.Take(10).ToList();

					sendErrorsEntriesToWebService(apiAuthenticationKey, _errorEntries, connectionTimeout);
				}

				_successfullyUploaded = true;
			}
			catch (Exception ex)
			{
				ErrorLogging.SendError(ex);
				_successfullyUploaded = false;
			}



			return _successfullyUploaded;
		}






		public class Find
		{
			public static List<Error> All()
			{
				return DatabaseHelper.Query<Error>("SELECT * FROM Error");
			}


			/// <summary>
			/// The id is bound as a query parameter; no match returns null.
			/// </summary>
			public static Error ById(string _Id)
			{
				var errors = DatabaseHelper.Query<Error>("SELECT * FROM Error WHERE _ID=?", _Id);

				if (errors != null && errors.Count > 0)
					return errors[0];

				return null;
			}
		}
	}
}
