/*
 * Reports whether Google Play Services is available: true only when GoogleApiAvailability returns
 * Success, and false for any other status.
 */
using Android.Content;
using Android.Gms.Common;

namespace BralaVel
{
    internal class Services
    {
        public static bool IsGooglePlayServicesIsInstalled(Context context)
        {
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) == ConnectionResult.Success)
            {
                return true;
            }
            return false;
        }
    }
}
