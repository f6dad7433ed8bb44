// Stand-in for Firebase Cloud Messaging (Firebase.Messaging) and the legacy instance ID (Firebase.Iid): the device delivers data messages and tokens.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public partial class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage(IDictionary<string, string> data)
		{
			Data = data;
		}

		public IDictionary<string, string> Data { get; }
	}

	public partial class FirebaseMessagingService : Android.App.Service
	{
		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}

		public virtual void OnNewToken(string token)
		{
		}
	}
}

namespace Firebase.Iid
{
	public partial class FirebaseInstanceId : Java.Lang.Object
	{
		internal static FirebaseInstanceId instance;

		public static FirebaseInstanceId Instance => instance ?? (instance = new FirebaseInstanceId());

		// The registration token; a new one arrives from the device.
		public string Token { get; internal set; }
	}

	public partial class FirebaseInstanceIdService : Android.App.Service
	{
		public virtual void OnTokenRefresh()
		{
		}
	}
}
