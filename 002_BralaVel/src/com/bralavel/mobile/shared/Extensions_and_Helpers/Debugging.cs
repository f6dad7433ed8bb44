/*
 * Writes debug messages to the Android log under one fixed tag.
 */
namespace com.bralavel.mobile.shared.Extensions_and_Helpers
{
	public class Debugging
	{
		public static void Log(string message)
		{
			Android.Util.Log.Debug("BRALAVEL", message);
		}
	}
}
