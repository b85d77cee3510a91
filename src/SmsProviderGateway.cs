#region using
using System;
using System.Text.Json;
using ACL.Net;
#endregion

namespace GarreMex.SMS
{
	/// <summary>A gateway to an SMS provider.</summary>
	public abstract class SmsProviderGateway<TConfig> where TConfig : IGatewayConfig, new()
	{
		/// <summary>Reads <see cref="CurrentConfig"/>.</summary>
		protected SmsProviderGateway()
		{
			var json = Environment.GetEnvironmentVariable(EnvironmentVariableName);
			CurrentConfig = string.IsNullOrEmpty(json) ? new() : JsonSerializer.Deserialize<TConfig>(json);
		}

		/// <summary>The provider's name.</summary>
		public abstract string Name { get; }

		/// <summary>The environment variable holding the config.</summary>
		public abstract string EnvironmentVariableName { get; }

		/// <summary>The config; inactive when the variable is unset.</summary>
		public TConfig CurrentConfig { get; }

		/// <summary>Receives each status update.</summary>
		public Action<SmsStatusInfo> Callback { get; set; }

		/// <summary>Handles a status callback of the provider.</summary>
		public abstract HttpResponse HandleCallback(HttpRequest request);

		/// <summary>Sends an SMS; its status goes to <paramref name="callbackUrl"/>/MessageID.</summary>
		public abstract void SendMessage(SmsInfo sms, string callbackUrl);
	}

	/// <summary>A gateway's config.</summary>
	public interface IGatewayConfig
	{
		/// <summary>Whether the gateway may send.</summary>
		bool IsActive { get; }
	}

	/// <summary>An SMS to send.</summary>
	public record SmsInfo(Guid MessageID, string Recipient, string Message);

	/// <summary>A status update of an SMS.</summary>
	public record SmsStatusInfo(Guid MessageID, SmsStatus Status);

	/// <summary>An SMS's status, named as Twilio posts it.</summary>
	public enum SmsStatus { Undefined, Accepted, Scheduled, Queued, Sending, Sent, Delivered, Undelivered, Failed, Read, Canceled }

	/// <summary>Helpers of the gateways.</summary>
	public static class Helper
	{
		/// <summary>The override when it is set, else the recipient.</summary>
		public static string OverridePhoneNumber(string recipient, string overrideRecipient) => string.IsNullOrEmpty(overrideRecipient) ? recipient : overrideRecipient;
	}
}
