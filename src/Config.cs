#region using
#endregion

namespace GarreMex.SMS.Twilio
{
	/// <summary>
	/// Initializes a new instance of <see cref="Config"/>.
	/// </summary>
	/// <param name="AccountSID"><inheritdoc/></param>
	/// <param name="AuthenticationToken"><inheritdoc/></param>
	/// <param name="Sender"><inheritdoc/></param>
	/// <param name="OverrideRecipient"><inheritdoc/></param>
	/// <param name="IsActive"><inheritdoc/></param>
	public record Config(string AccountSID, string AuthenticationToken, string Sender, string OverrideRecipient, bool IsActive) : IGatewayConfig
	{
		/// <inheritdoc/>
		public Config() : this(null, null, null, null, false) { }
	}
}
