// Stand-in for the platform's backend: starts the web API (HTTP) and the SmartFox game server (TCP), both on 127.0.0.1.
// Usage: Server [--http-port N] [--sfs-port N] [--members FILE]   (defaults 8080 / 9933; 0 = any free port)
using System;
using System.IO;
using System.Threading;

static class Program
{
	static int Main(string[] args)
	{
		int httpPort = 8080, sfsPort = 9933;
		string membersFile = Path.Combine(AppContext.BaseDirectory, "members.json");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--http-port": httpPort = int.Parse(args[i + 1]); break;
				case "--sfs-port": sfsPort = int.Parse(args[i + 1]); break;
				case "--members": membersFile = args[i + 1]; break;
				default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
			}
		}
		WebApi api = new WebApi(State.Load(membersFile));
		httpPort = api.Start(httpPort);
		Console.WriteLine("HTTP listening on http://127.0.0.1:" + httpPort + "/");
		sfsPort = new SmartFoxServer(sfsPort).Start();
		Console.WriteLine("SFS listening on 127.0.0.1:" + sfsPort);
		Console.WriteLine("Server ready");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
