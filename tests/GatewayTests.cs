using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace GarreMex.SMS.Twilio.Tests
{
	// One class: the tests change shared state, so they run one at a time.
	public class GatewayTests
	{
		[Fact]
		public void HandleCallback()
		{
			var gateway = new TwilioGateway();
			var updates = new List<SmsStatusInfo>();
			gateway.Callback = updates.Add;
			var id = Guid.NewGuid();
			// The ID is the last path segment, the query is ignored, and only MessageStatus
			// counts: lower-case delivered becomes Delivered.
			Assert.Equal("ok", gateway.HandleCallback(new($"/a/{id}?b=c", "SmsStatus=sent&To=1&MessageStatus=delivered")).Text);
			// An unknown status name still reports, as Undefined.
			gateway.HandleCallback(new($"/a/{id}", "MessageStatus=lost&"));
			// A non-Guid ID gets this reply and no update.
			Assert.Equal("unknown message ID", gateway.HandleCallback(new("/a/x", "MessageStatus=sent&")).Text);
			Assert.Equal([new(id, SmsStatus.Delivered), new(id, SmsStatus.Undefined)], updates);
		}

		[Fact]
		public void SendMessage()
		{
			foreach (var overrideRecipient in new[] { null, "+2" })
			{
				// Set first: the gateway's constructor reads this variable.
				Environment.SetEnvironmentVariable("SMS_TWILIO_CONFIG", JsonSerializer.Serialize(new Config("AC1", "secret", "+1", overrideRecipient, true)));
				var api = TwilioApi.PlugIn("AC1", "secret");
				var id = Guid.NewGuid();
				new TwilioGateway().SendMessage(new(id, "+3", "Hi"), "http://cb");
				var posted = api.LastRequest.PostParams.ToDictionary(p => p.Key, p => p.Value);
				Assert.Equal([overrideRecipient ?? "+3", "+1", "Hi", $"http://cb/{id}"], new[] { "To", "From", "Body", "StatusCallback" }.Select(key => posted[key]));
			}
		}
	}
}
