/*
 * Declares a serializable nested role enum with five values numbered 0 to 4.
 */
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;

namespace com.bralavel.mobile.shared.DataClasses
{
	public class User
	{
		[Serializable]
		public enum RoleType
		{
			AccountAdmin = 0,
			AccountUser = 1,
			TeamLeader = 2,
			Demo = 3,
			Contractor = 4
		}
	}
}
