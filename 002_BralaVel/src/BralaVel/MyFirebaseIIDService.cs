/*
 * Handles Firebase instance-ID token refresh events as an Android service, passes the current
 * token to the shared push-notification helper, and reports any exception through SendError so it
 * does not escape the callback.
 */
using Android.App;
using Android.Content;
using System;
using Firebase.Messaging;
using Android.Runtime;
using Firebase.Iid;
using Android.Graphics;
using static com.bralavel.mobile.shared.PushNotificationsHelper;
using static com.bralavel.mobile.shared.ErrorLogging;

namespace BralaVel
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";

        public override void OnTokenRefresh()
        {
            try
            {
                // If FirebaseInstanceId.Instance is null, the null-conditional access passes a
                // null token on.
                com.bralavel.mobile.shared.PushNotificationsHelper.OnTokenRefresh(FirebaseInstanceId.Instance?.Token, false);
            }
            catch (Exception ex)
            {
                SendError(ex, false);
            }
        }

    }

}
