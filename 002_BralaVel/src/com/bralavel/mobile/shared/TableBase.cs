using System;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// Base of the table classes. Screens may listen to TableDataChanged to refresh.
	/// </summary>
	public class TableBase
	{
		public static event EventHandler TableDataChanged;

		public static void OnTableDataChanged()
		{
			TableDataChanged?.Invoke(null, EventArgs.Empty);
		}
	}
}
