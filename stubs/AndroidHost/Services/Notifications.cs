// Stand-in for Android notifications (Android.App.NotificationManager, NotificationChannel, PendingIntent, AndroidX.Core.App.NotificationCompat): a posted notification becomes a device line.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
	public enum NotificationImportance
	{
		Unspecified = -1000,
		None = 0,
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Max = 5
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
		Mutable = 0x02000000
	}

	public partial class PendingIntent : Java.Lang.Object
	{
		internal Context context;
		internal Intent intent;
		internal PendingIntentFlags flags;

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent { context = context, intent = intent, flags = flags };
		}
	}

	public partial class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }
		public string Name { get; set; }
		public NotificationImportance Importance { get; set; }
	}

	public partial class Notification : Java.Lang.Object
	{
		internal string channelId, title, text;
		internal PendingIntent contentIntent;
		internal bool autoCancel;
	}

	public partial class NotificationManager : Java.Lang.Object
	{
		internal static NotificationManager instance;
		internal readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
		internal readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();

		public static NotificationManager FromContext(Context context) => instance ?? (instance = new NotificationManager());

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			lock (channels)
				channels[channel.Id] = channel;
		}

		// A notification for a channel that was never created is not shown, as on Android 8 and later.
		public void Notify(int id, Notification notification)
		{
			lock (channels)
			{
				if (notification.channelId == null || !channels.ContainsKey(notification.channelId))
				{
					AndroidHost.Device.Print("notification dropped: no channel " + notification.channelId);
					return;
				}
				shown[id] = notification;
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

			public Builder SetSmallIcon(int icon) => this;

			public Builder SetAutoCancel(bool autoCancel)
			{
				n.autoCancel = autoCancel;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				n.contentIntent = intent;
				return this;
			}

			public Notification Build() => n;
		}
	}

	public partial class NotificationManagerCompat : Java.Lang.Object
	{
		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

		public void Notify(int id, Notification notification) => NotificationManager.FromContext(null).Notify(id, notification);
	}
}
