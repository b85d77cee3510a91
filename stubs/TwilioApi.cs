// Stand-in for Twilio's REST API, which can't be reached here.
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Twilio;
using Twilio.Clients;
using Twilio.Http;

/// <summary>Creates the messages that the Twilio package posts.</summary>
public class TwilioApi : HttpClient
{
	/// <summary>Plugs a new stand-in into the Twilio package for these credentials.</summary>
	public static TwilioApi PlugIn(string accountSid, string authToken)
	{
		var api = new TwilioApi();
		TwilioClient.Init(accountSid, authToken);
		TwilioClient.SetRestClient(new TwilioRestClient(accountSid, authToken, httpClient: api));
		return api;
	}

	/// <inheritdoc/>
	public override Response MakeRequest(Request request)
	{
		LastRequest = request;
		var message = request.PostParams.ToDictionary(p => p.Key.ToLowerInvariant(), p => p.Value);
		message["status"] = "queued";
		return LastResponse = new Response(HttpStatusCode.Created, JsonSerializer.Serialize(message));
	}

	/// <inheritdoc/>
	public override Task<Response> MakeRequestAsync(Request request) => Task.FromResult(MakeRequest(request));
}
