// Stand-in for Microsoft.Azure.NotificationHubs.NotificationHubClient: records each FCM registration where the device shows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Azure.NotificationHubs
{
	public partial class NotificationHubClient
	{
		public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath)
		{
			var parts = (connectionString ?? "").Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1], StringComparer.OrdinalIgnoreCase);
			if (!parts.ContainsKey("Endpoint") || !parts.ContainsKey("SharedAccessKeyName") || !parts.ContainsKey("SharedAccessKey"))
				throw new ArgumentException("The connection string is not valid", nameof(connectionString));
			if (string.IsNullOrEmpty(notificationHubPath))
				throw new ArgumentNullException(nameof(notificationHubPath));
			return new NotificationHubClient();
		}

		public Task CreateFcmV1NativeRegistrationAsync(string fcmV1RegistrationId, IEnumerable<string> tags)
		{
			return Task.Run(() =>
			{
				if (string.IsNullOrEmpty(fcmV1RegistrationId))
					throw new ArgumentNullException(nameof(fcmV1RegistrationId));
				// Prints the registration instead of sending it to Azure Notification Hubs, so
				// nothing is created on the service.
				AndroidHost.Device.Print("hub: " + fcmV1RegistrationId + " " + string.Join(",", tags ?? new string[0]));
			});
		}
	}
}
