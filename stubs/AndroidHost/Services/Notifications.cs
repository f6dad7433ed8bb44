// Stand-in for Android notifications (Android.App.NotificationManager, NotificationChannel, PendingIntent, AndroidX.Core.App.NotificationCompat): a posted notification becomes a device line.
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
	public enum NotificationImportance
	{
		Default = 3
	}

	public enum PendingIntentFlags
	{
		Immutable = 0x04000000,
		Mutable = 0x02000000
	}

	public partial class PendingIntent : Java.Lang.Object
	{
		internal Context context;
		internal Intent intent;

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			// requestCode and flags are ignored; Android 12 and later throws
			// IllegalArgumentException when neither Immutable nor Mutable is given.
			return new PendingIntent { context = context, intent = intent };
		}
	}

	public partial class NotificationChannel : Java.Lang.Object
	{
		internal readonly string id;

		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			this.id = id;
		}
	}

	public partial class Notification : Java.Lang.Object
	{
		internal string channelId, title, text;
	}

	public partial class NotificationManager : Java.Lang.Object
	{
		internal static NotificationManager instance;
		readonly HashSet<string> channels = new HashSet<string>();

		public static NotificationManager FromContext(Context context) => instance ?? (instance = new NotificationManager());

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			lock (channels)
				channels.Add(channel.id);
		}

		// A notification for a channel that was never created is not shown, as on Android 8 and later.
		public void Notify(int id, Notification notification)
		{
			lock (channels)
				if (notification.channelId == null || !channels.Contains(notification.channelId))
				{
					AndroidHost.Device.Print("notification dropped: no channel " + notification.channelId);
					return;
				}
			AndroidHost.Device.Print("notification: " + notification.title + " " + notification.text);
		}
	}
}

namespace AndroidX.Core.App
{
	using Android.App;

	public partial class NotificationCompat
	{
		public partial class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification();

			public Builder(Context context, string channelId)
			{
				n.channelId = channelId;
			}

			public Builder SetContentTitle(string title)
			{
				n.title = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				n.text = text;
				return this;
			}

			/// <summary>
			/// The icon is ignored, so a notification without one is still shown; Android rejects
			/// posting it with IllegalArgumentException.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;

			public Builder SetAutoCancel(bool autoCancel) => this;

			public Builder SetContentIntent(PendingIntent intent) => this;

			public Notification Build() => n;
		}
	}

	public partial class NotificationManagerCompat : Java.Lang.Object
	{
		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

		public void Notify(int id, Notification notification) => NotificationManager.FromContext(null).Notify(id, notification);
	}
}
