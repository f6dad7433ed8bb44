using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using com.bralavel.mobile.shared.ui.navigation;
using InterceptCustomLocalized;
using Newtonsoft.Json;

namespace com.bralavel.mobile.shared
{
	public class PushNotificationsHelper
	{
		const string ChannelId = "bralavel_messages";
		static int _NotificationId;

		/// <summary>
		/// Registers the device's Firebase token with the notification hub, tagged with the
		/// account's and the user's Guids, when logged in and Play services are there. With
		/// onNewThread it registers on its own thread and logs a failure; otherwise the caller
		/// waits and gets any failure.
		/// </summary>
		public static void OnTokenRefresh(string token, bool onNewThread)
		{
			if (string.IsNullOrEmpty(token))
				return;

			if (!onNewThread)
			{
				Register(token);
				return;
			}

			new Thread(() =>
			{
				try
				{
					Register(token);
				}
				catch (Exception ex)
				{
					ErrorLogging.SendError(ex, false);
				}
			}).Start();
		}

		static void Register(string token)
		{
			if (!AccountSettings.IsLoggedIn() || !BralaVel.Services.IsGooglePlayServicesIsInstalled(Application.Context))
				return;

			var tags = new List<string> { AccountSettings.AccountGuid.ToString(), AccountSettings.UserGuid.ToString() };
			global::NotificationHubClient.RegisterWithNotificationHub(token, tags);
		}

		/// <summary>
		/// A message pushed to the device: JSON {"title": "...", "message": "..."}.
		/// </summary>
		public class pushNotificationData
		{
			public string title { get; set; }
			public string message { get; set; }

			/// <summary>
			/// Null when the text is no JSON object with a message.
			/// </summary>
			public static pushNotificationData Deserialize(string json)
			{
				try
				{
					var data = JsonConvert.DeserializeObject<pushNotificationData>(json);
					return string.IsNullOrEmpty(data?.message) ? null : data;
				}
				catch (JsonException)
				{
					return null;
				}
			}

			/// <summary>
			/// Posts a notification that opens the app; in the foreground the message is also
			/// shown on screen.
			/// </summary>
			public static void Push(pushNotificationData data)
			{
				var context = Application.Context;
				var title = string.IsNullOrEmpty(data.title) ? "Message" : data.title;

				if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
					NotificationManager.FromContext(context).CreateNotificationChannel(new NotificationChannel(ChannelId, "Messages", NotificationImportance.Default));

				var intent = new Intent(context, typeof(BralaVel.LaunchScreenActivity));
				intent.AddFlags(ActivityFlags.ClearTop);
				var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.Immutable);

				var notification = new NotificationCompat.Builder(context, ChannelId)
					.SetSmallIcon(BralaVel.Resource.Drawable.icon)
					.SetContentTitle(title)
					.SetContentText(data.message)
					.SetAutoCancel(true)
					.SetContentIntent(pendingIntent)
					.Build();
				NotificationManagerCompat.From(context).Notify(Interlocked.Increment(ref _NotificationId), notification);

				if (GlobalApplication.IsApplicationInTheForeground())
					CustomMessageUIHelper.ShowMessage(a => a(), context, title, data.message, "OK");
			}
		}
	}
}
