/*
 * Checks whether Google Play services is usable on this device by asking GoogleApiAvailability
 * about the given context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using static com.bralavel.mobile.shared.ErrorLogging;

namespace BralaVel.Resources.Classes
{
    class Services
    {
        public static bool IsGooglePlayServicesIsInstalled(Context context)
        {
            int queryResult = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            // Only a Success result counts; a missing, outdated or disabled installation all
            // return false.
            if (queryResult == Android.Gms.Common.ConnectionResult.Success)
            {

                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
