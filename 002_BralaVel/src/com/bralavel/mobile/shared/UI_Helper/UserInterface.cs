namespace com.bralavel.mobile.shared.UI_Helper
{
	public class UserInterface
	{
		/// <summary>
		/// The camera the scanner opens: 0 the back one, 1 the front one.
		/// </summary>
		public static int cameraId = 0;
	}
}
