using com.bralavel.mobile.shared.DataClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// A scanned text (badge, card or NFC tag), resolved by the Guid it holds to an employee, a
	/// job card, an activity code or a hashtag.
	/// </summary>
	public class DataTag
	{
		public enum TagType
		{
			Unknown,
			Employee,
			JobCard,
			ActivityCode,
			HashTag
		}

		public string rawData;
		public TagType type = TagType.Unknown;
		public Guid guid;
		public Employee employee;

		public DataTag(string rawData, List<Employee> employeeCache)
		{
			this.rawData = rawData;
			if (rawData == null || !Guid.TryParse(rawData.Trim(), out guid))
				return;

			var text = guid.ToString();
			employee = employeeCache?.FirstOrDefault(a => a._GUID == text) ?? Employee.Find.ByGUID(text);
			if (employee != null)
				type = TagType.Employee;
			else if (JobContext.Find.ByGUID(text) != null)
				type = TagType.JobCard;
			else if (ActivityCode.Find.ByGUID(text) != null)
				type = TagType.ActivityCode;
			else if (HashTag.Find.ByGUID(text) != null)
				type = TagType.HashTag;
		}
	}
}
