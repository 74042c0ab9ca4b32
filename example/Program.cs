// The host's part of the example: starts the engine stand-in with the SDK's scene, runs the frame loop
// in real time and feeds it the commands typed on standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace SolneVo.Example
{
	public static class Program
	{
		/// <summary>
		/// example [--api URL] [--sfs-host HOST] [--sfs-port N] [--prefs FILE] [--invite LINK]
		/// [--non-score] [--untimed] [--debug] [--game-id ID]
		/// </summary>
		public static int Main(string[] args)
		{
			HostOptions options = HostOptions.Parse(args);
			PlayerPrefs.FilePath = options.prefs;
			if (!string.IsNullOrEmpty(options.invite))
			{
				Branch.OpenLink(options.invite);
			}
			Commands commands = new Commands(Scene.Build(options));

			// Commands are read on their own thread and run on the main thread between frames.
			BlockingCollection<string> typed = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					typed.Add(line);
				}
				typed.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			while (!commands.quit && !Application.quitRequested && !typed.IsCompleted)
			{
				string line;
				if (typed.TryTake(out line) && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
				{
					commands.Run(line);
				}
				Commands.Frame();
			}
			return 0;
		}
	}
}
