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
		static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		static Uri BaseAddress
		{
			get
			{
				var url = Environment.GetEnvironmentVariable("BRALAVEL_SERVER_URL");
				if (string.IsNullOrWhiteSpace(url))
					url = "https://secure.bralavel.com/v2/";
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

		/// <summary>
		/// Sends items of one kind (clockentries, jobcards, jobinstances, errors).
		/// </summary>
		public static UploadResult Upload<T>(string kind, Guid authenticationKey, List<T> items, TimeSpan timeout)
		{
			return Post<UploadResult>("upload/" + kind, new Upload<T> { AuthenticationKey = authenticationKey, Items = items }, timeout);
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
