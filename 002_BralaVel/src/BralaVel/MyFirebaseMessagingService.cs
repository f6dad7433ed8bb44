/*
 * Receives Firebase push messages and token refreshes. Each data value that differs from the last
 * one handled is unescaped, deserialized into notification data and pushed through the shared
 * helper. Any exception is sent to error logging rather than escaping the service.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Firebase.Messaging;
using System;
using Android.Media;
using AndroidX.Core.App;
using BralaVel.Resources.Classes;
using Resource = BralaVel.Resource;
using com.bralavel.mobile.shared;

namespace BralaVel
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {

        // Holds only the single most recent value, so an identical value arriving right after is
        // skipped, while an older repeat is handled again.
        string previousMessage = "";

        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                if (message?.Data?.Count > 0)
                {
                    foreach (var item in message.Data)
                    {
                        var itemValue = item.Value;

                        if (this.previousMessage == string.Empty || this.previousMessage != itemValue)
                        {
                            this.previousMessage = itemValue;
                            // Turns the HTML numeric entities for braces and double quotes back
                            // into characters before deserializing.
                            var notificationData = PushNotificationsHelper.pushNotificationData.Deserialize(itemValue.Replace("&#123;", "{").Replace("&#125;", "}").Replace("&#34;", "\""));

                            if (notificationData != null)
                            {
                                PushNotificationsHelper.pushNotificationData.Push(notificationData);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLogging.SendError(ex);
            }
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // The refreshed token goes to the shared helper with a true flag.
            PushNotificationsHelper.OnTokenRefresh(token, true);
        }
    }
}
