using System;
using System.Collections.Generic;

namespace BralaVel.secure.bralavel.com.v2
{
	// The web service's data types, as they travel as JSON. No app types here: the server stand-in compiles this file too.

	public class Prop
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	public enum PermissionFlag
	{
		NoAccess = 0,
		Adjust = 1
	}

	/// <summary>
	/// The server's refusal: its message text.
	/// </summary>
	public class ServiceError
	{
		public string Message { get; set; }
	}

	public class AuthenticateRequest
	{
		public string ApiKey { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
	}

	public class AuthenticateResult
	{
		/// <summary>
		/// Guid.Empty when the server knows no such user.
		/// </summary>
		public Guid AuthenticationKey { get; set; }
	}

	public class SyncDownRequest
	{
		public Guid AuthenticationKey { get; set; }
	}

	public class AccountSettingsInfo
	{
		public bool AllowClockOutAll { get; set; }
		public bool AllowJobAdditions { get; set; }
		public bool CanSeeAllActivePersons { get; set; }
		public bool EnforceGps { get; set; }
	}

	public class PermissionInfo
	{
		public string Flag { get; set; }
		public PermissionFlag Permission { get; set; }
		public DateTime ActiveFromUtc { get; set; }
	}

	public class EmployeeInfo
	{
		public Guid GUID { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}

	public class ActivityCodeInfo
	{
		public Guid GUID { get; set; }
		public string Name { get; set; }
	}

	public class HashTagInfo
	{
		public Guid GUID { get; set; }
		public string Tag { get; set; }
	}

	/// <summary>
	/// A job card (JobContext.ToPublicInfo()).
	/// </summary>
	public class JobContextPublicInfo
	{
		public Guid GUID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}

	/// <summary>
	/// A job instance (JobInstance.ToPublicInfo()). Times are account-local; running while LocalFinish &lt; LocalStart.
	/// </summary>
	public class JobInstancePublicInfo
	{
		public Guid GUID { get; set; }
		public Guid JobContextGUID { get; set; }
		public string Name { get; set; }
		public DateTime LocalStart { get; set; }
		public DateTime LocalFinish { get; set; }
		public Guid AuthorityGUID { get; set; }
	}

	public class SyncDownResult
	{
		public Guid AccountGUID { get; set; }
		public Guid UserGUID { get; set; }
		public int UtcOffsetMinutes { get; set; }
		public DateTime ServerUtcNow { get; set; }
		public bool UserEnforceGps { get; set; }
		public AccountSettingsInfo Settings { get; set; }
		public List<PermissionInfo> Permissions { get; set; }
		public List<EmployeeInfo> Employees { get; set; }
		public List<ActivityCodeInfo> ActivityCodes { get; set; }
		public List<HashTagInfo> HashTags { get; set; }
		public List<JobContextPublicInfo> JobCards { get; set; }
		/// <summary>
		/// The running ones only.
		/// </summary>
		public List<JobInstancePublicInfo> JobInstances { get; set; }
	}

	public class ClockEntryInfo
	{
		public Guid GUID { get; set; }
		public Guid EmployeeGUID { get; set; }
		/// <summary>
		/// "In" or "Out".
		/// </summary>
		public string Action { get; set; }
		public Guid? JobInstanceGUID { get; set; }
		public Guid? ActivityCodeGUID { get; set; }
		public Guid? HashTagGUID { get; set; }
		public DateTime LocalTime { get; set; }
		public DateTime UtcTime { get; set; }
		public Guid? AuthorityGUID { get; set; }
		public decimal? Units { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
	}

	public class ErrorInfo
	{
		public int Id { get; set; }
		public string Message { get; set; }
		public string StackTrace { get; set; }
		public List<string> Tags { get; set; }
		public List<Prop> Properties { get; set; }
	}

	public class Upload<T>
	{
		public Guid AuthenticationKey { get; set; }
		public List<T> Items { get; set; }
	}

	public class UploadResult
	{
		/// <summary>
		/// The guids (errors: the ids) of the items the server took.
		/// </summary>
		public List<string> Accepted { get; set; }
	}
}
