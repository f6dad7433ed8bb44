/*
 * Registers a device's FCM token and tags with an Azure Notification Hub, building a new hub
 * client from fixed settings on every call.
 */
using Microsoft.Azure.NotificationHubs;
using System.Collections.Generic;

public class NotificationHubClient
{
    private const string AzureNotificationHubConnectionString = "Endpoint=sb://pushnotifications-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>";
    private const string AzureNotificationHubPath = "firebasemessaginghubforapp";

    public static void RegisterWithNotificationHub(string fcmToken, List<string> tags)
    {
        // Fully qualified because this class shares the library client's name.
        var hub = Microsoft.Azure.NotificationHubs.NotificationHubClient.CreateClientFromConnectionString(AzureNotificationHubConnectionString, AzureNotificationHubPath);
        // Wait blocks until registration completes, and failures surface wrapped in an
        // AggregateException.
        hub.CreateFcmV1NativeRegistrationAsync(fcmToken, tags).Wait();
    }
}
