/*
 * Sends SMS through Twilio with a per-message status callback URL, and turns Twilio's status
 * callbacks into message-ID and status events. SendMessage appends the message ID as the
 * callback's last path segment, which HandleCallback reads back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Twilio;
using Twilio.Clients;
using Twilio.TwiML;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;
using ACL.Net;

namespace GarreMex.SMS.Twilio
{
	/// <inheritdoc/>
	public class TwilioGateway : SmsProviderGateway<Config>
	{
		/// <inheritdoc/>
		public override string EnvironmentVariableName => "SMS_TWILIO_CONFIG";

		/// <inheritdoc/>
		public override string Name => "Twilio";

		/// <inheritdoc/>
		public override HttpResponse HandleCallback(HttpRequest request)
		{
			// The query string is dropped, so ".../callback/{guid}?x=1" still yields the GUID as
			// the last segment.
			var url = request.FullRequestLine.Split('?')[0];
			var parts = url.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (!Guid.TryParse(parts[^1], out var messageID))
				return new HttpResponse("unknown message ID");

			var status = SmsStatus.Undefined;
			// Reads the status from the form body and matches it case-insensitively to SmsStatus
			// names; absent or unknown values stay Undefined.
			var match = Regex.Match(request.ContentText, "MessageStatus=([^&]*)");
			if (match.Success && Enum.TryParse<SmsStatus>(match.Groups[1].Value, true, out var twilioStatus))
				status = twilioStatus;

			Callback?.Invoke(new(messageID, status));
			return new HttpResponse("ok");
		}

		/// <inheritdoc/>
		public override void SendMessage(SmsInfo sms, string callbackUrl)
		{
			// Credentials are set again on every send, so config changes apply on the next
			// message.
			TwilioClient.Init(CurrentConfig.AccountSID, CurrentConfig.AuthenticationToken);

			// If the combined string is not an absolute URI, uri stays null.
			Uri.TryCreate($"{callbackUrl}/{sms.MessageID}", UriKind.Absolute, out var uri);

			MessageResource.Create(Helper.OverridePhoneNumber(sms.Recipient, CurrentConfig.OverrideRecipient), from: new PhoneNumber(CurrentConfig.Sender), body: sms.Message, statusCallback: uri);
		}
	}
}
