// Stand-in for ACL.Net, which no registry serves: only what the gateway uses.
namespace ACL.Net
{
	/// <summary>An HTTP request: its target (path and query) and its body.</summary>
	public record HttpRequest(string FullRequestLine, string ContentText);

	/// <summary>An HTTP response's body.</summary>
	public record HttpResponse(string Text);
}
