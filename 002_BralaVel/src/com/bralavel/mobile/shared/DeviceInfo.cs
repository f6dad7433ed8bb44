using Android.App;

namespace com.bralavel.mobile.shared
{
	public class DeviceInfo
	{
		/// <summary>
		/// The app's version code, from the package manager.
		/// </summary>
		public static string GetBuildVersionCode()
		{
			var context = Application.Context;
			return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
		}
	}
}
