// Stand-in for the Branch deep-link / invite-link service: invite links are
// solnevo://invite/<url-encoded params, escaped again into one part>, which a mail, an SMS or a
// tweet keeps whole as it keeps a short link; the host opens one at start with OpenLink.
using System;
using System.Collections.Generic;

public static class Branch
{
	static readonly Dictionary<string, string> openedLinkParams = new Dictionary<string, string>();

	// Host-facing: the app was opened from this invite link.
	public static void OpenLink(string url)
	{
		string query = Uri.UnescapeDataString(url.Substring(url.LastIndexOf('/') + 1));
		foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			openedLinkParams[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		Console.WriteLine("[Branch] opened link " + url);
	}

	public static void initSession(Action<Dictionary<string, string>> callback)
	{
		Console.WriteLine("[Branch] session started with " + openedLinkParams.Count + " link params");
		callback(openedLinkParams);
	}

	public static void getShortURL(Dictionary<string, string> parameters, Action<string> callback)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
		{
			pairs.Add(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? ""));
		}
		string url = "solnevo://invite/" + Uri.EscapeDataString(string.Join("&", pairs));
		Console.WriteLine("[Branch] link " + url);
		callback(url);
	}

	public static void setIdentity(string id)
	{
		Console.WriteLine("[Branch] identity " + id);
	}

	public static void logout()
	{
		Console.WriteLine("[Branch] logout");
	}
}
