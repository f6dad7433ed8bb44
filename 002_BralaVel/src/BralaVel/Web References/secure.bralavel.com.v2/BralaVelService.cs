using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace BralaVel.secure.bralavel.com.v2
{
	/// <summary>
	/// The web service client: one JSON POST per operation. The address comes from the environment
	/// variable BRALAVEL_SERVER_URL, else the service's own address. A refusal throws an exception
	/// holding the server's message.
	/// </summary>
	public class BralaVelService
	{
		public const string DefaultUrl = "https://secure.bralavel.com/v2/";

		static readonly HttpClient _http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		public static Uri BaseAddress
		{
			get
			{
				var url = Environment.GetEnvironmentVariable("BRALAVEL_SERVER_URL");
				if (string.IsNullOrWhiteSpace(url))
					url = DefaultUrl;
				return new Uri(url.EndsWith("/") ? url : url + "/");
			}
		}

		public static AuthenticateResult Authenticate(AuthenticateRequest request, TimeSpan timeout)
		{
			return Post<AuthenticateResult>("authenticate", request, timeout);
		}

		public static SyncDownResult SyncDown(Guid authenticationKey, TimeSpan timeout)
		{
			return Post<SyncDownResult>("sync/down", new SyncDownRequest { AuthenticationKey = authenticationKey }, timeout);
		}

		public static UploadResult UploadClockEntries(Guid authenticationKey, List<ClockEntryInfo> items, TimeSpan timeout)
		{
			return Post<UploadResult>("upload/clockentries", new Upload<ClockEntryInfo> { AuthenticationKey = authenticationKey, Items = items }, timeout);
		}

		public static UploadResult UploadJobCards(Guid authenticationKey, List<JobContextPublicInfo> items, TimeSpan timeout)
		{
			return Post<UploadResult>("upload/jobcards", new Upload<JobContextPublicInfo> { AuthenticationKey = authenticationKey, Items = items }, timeout);
		}

		public static UploadResult UploadJobInstances(Guid authenticationKey, List<JobInstancePublicInfo> items, TimeSpan timeout)
		{
			return Post<UploadResult>("upload/jobinstances", new Upload<JobInstancePublicInfo> { AuthenticationKey = authenticationKey, Items = items }, timeout);
		}

		public static UploadResult UploadErrors(Guid authenticationKey, List<ErrorInfo> items, TimeSpan timeout)
		{
			return Post<UploadResult>("upload/errors", new Upload<ErrorInfo> { AuthenticationKey = authenticationKey, Items = items }, timeout);
		}

		static T Post<T>(string path, object body, TimeSpan timeout)
		{
			using (var cancel = new CancellationTokenSource(timeout))
			using (var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
			using (var response = _http.PostAsync(new Uri(BaseAddress, path), content, cancel.Token).GetAwaiter().GetResult())
			{
				var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
				{
					string message = null;
					try { message = JsonConvert.DeserializeObject<ServiceError>(text)?.Message; } catch (JsonException) { }
					throw new Exception(message ?? ("Server answered " + (int)response.StatusCode + " " + response.ReasonPhrase));
				}
				return JsonConvert.DeserializeObject<T>(text);
			}
		}
	}
}
