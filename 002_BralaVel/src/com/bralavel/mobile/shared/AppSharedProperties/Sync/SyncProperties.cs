namespace com.bralavel.mobile.shared.AppSharedProperties.Sync
{
	/// <summary>
	/// The state of the sync with the server, shared by the screens and the background worker.
	/// </summary>
	public static class SyncProperties
	{
		public static class Get
		{
			public static bool IsUpdating()
			{
				return SharedProperty.GetValue("IsUpdating", "False") == true.ToString();
			}

			/// <summary>
			/// The latest line the sync wrote about its progress; "" when none.
			/// </summary>
			public static string ConsoleOutput()
			{
				return SharedProperty.GetValue("SyncConsoleOutput", "");
			}
		}

		public static class Set
		{
			public static void IsUpdating(bool isUpdating)
			{
				SharedProperty.Set("IsUpdating", isUpdating.ToString());
			}

			public static void ConsoleOutput(string text)
			{
				SharedProperty.Set("SyncConsoleOutput", text);
			}
		}
	}
}
