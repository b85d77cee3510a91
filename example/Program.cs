// Example host: sends an SMS through the Twilio API stand-in, then serves the gateway's callbacks until stopped.
using System;
using System.IO;
using System.Net;
using System.Text;
using GarreMex.SMS.Twilio;

if (args.Length < 2)
{
	Console.WriteLine("usage: Example <recipient> <text>");
	return;
}
var gateway = new TwilioGateway();
if (!gateway.CurrentConfig.IsActive)
{
	Console.WriteLine($"Not active: set {gateway.EnvironmentVariableName}.");
	return;
}
var api = TwilioApi.PlugIn(gateway.CurrentConfig.AccountSID, gateway.CurrentConfig.AuthenticationToken);
gateway.Callback = status => Console.WriteLine($"{status.MessageID}: {status.Status}");
// The gateway appends the message ID, so callbacks arrive at .../Twilio/{id}, under the listener's
// prefix.
gateway.SendMessage(new(Guid.NewGuid(), args[0], args[1]), "http://localhost:5000/MessageStatusUpdate/Twilio");
foreach (var field in api.LastRequest.PostParams)
	Console.WriteLine($"{field.Key}: {field.Value}");

var listener = new HttpListener();
listener.Prefixes.Add("http://localhost:5000/");
listener.Start();
while (true)
{
	var context = listener.GetContext();
	// GetContext blocks until a request arrives; the gateway reads the ID from the path and the
	// status from the body, then calls Callback.
	var response = gateway.HandleCallback(new(context.Request.RawUrl, new StreamReader(context.Request.InputStream).ReadToEnd()));
	context.Response.Close(Encoding.UTF8.GetBytes(response.Text), false);
}
