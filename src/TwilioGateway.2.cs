/*
 * Sends SMS through the Twilio API and turns Twilio's status callbacks into SmsStatusInfo events.
 * SendMessage appends the message ID to the callback URL, so HandleCallback reads it back from the
 * last path segment. Credentials, sender and recipient override come from a config loaded once at
 * construction.
 */
using ACL.Net;
using ACL.Sys;
using System;
using System.Text.RegularExpressions;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace GarreMex.SMS.Twilio
{
	public class TwilioGateway : SmsProviderGateway
	{
		public override string Name => "Twilio";

		private readonly Config CurrentConfig;

		public TwilioGateway() => CurrentConfig = EtcHandler<Config>.LoadOrCreate(Name, default);

		public override HttpResponse HandleCallback(HttpRequest request)
		{
			// request URI will be something like MessageStatusUpdate/Template/<key> fetch out <key>
			string rawRequest = request.FullRequestLine;
			// Dropping the query first keeps the ID as the last segment, e.g.
			// "…/Template/<id>?a=1" gives "<id>".
			int queryStart = rawRequest.IndexOf('?');
			if (queryStart != -1)
				rawRequest = rawRequest[..queryStart];
			string[] parts = rawRequest.Split('/', StringSplitOptions.RemoveEmptyEntries);
			// get the key (message id)
			if (!Guid.TryParse(parts[^1], out Guid messageId))
				return new HttpResponse("unknown message ID");

			// A missing or unrecognised status, matched case-insensitively, still reports the ID,
			// as Unknown.
			SmsStatus status = SmsStatus.Unknown;
			// attempt to find sms status
			Match match = Regex.Match(request.ContentText, "MessageStatus=([^&]*)");
			// we've got a match and can parse it
			if (match.Success && Enum.TryParse<SmsStatus>(match.Groups[1].Value, true, out SmsStatus parsed))
				status = parsed;
			// With no Callback set the update is dropped, yet Twilio still gets "ok".
			Callback?.Invoke(new SmsStatusInfo(messageId, status));
			return new HttpResponse("ok");
		}


		public override void SendMessage(SmsInfo sms, string callbackUrl)
		{
			// Twilio is initialised before every send.
			TwilioClient.Init(CurrentConfig.AccountSID, CurrentConfig.AuthenticationToken);
			MessageResource.Create(
				Helper.OverridePhoneNumber(sms.Recipient, CurrentConfig.OverrideRecipient),
				from: CurrentConfig.Sender,
				body: sms.Message,
				statusCallback: new Uri(callbackUrl + $"/{sms.MessageID}"));
		}

		private record struct Config(string AccountSID, string AuthenticationToken, string Sender, string OverrideRecipient);
	}
}
