// Test helpers: the stub server and the example hosts run as processes, and a test types commands
// into a host as a player would, then waits for what the host shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace SolneVo.Tests
{
	public sealed class StubServer : IDisposable
	{
		readonly Process process;
		public readonly int httpPort, sfsPort;

		public string Api { get { return "http://127.0.0.1:" + httpPort + "/"; } }

		public StubServer(string members = null)
		{
			process = Run("Server.dll", "--http-port 0 --sfs-port 0" + (members != null ? " --members " + members : string.Empty));
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "Server ready")
			{
				if (line.StartsWith("HTTP listening on "))
				{
					httpPort = new Uri(line.Substring(18)).Port;
				}
				else if (line.StartsWith("SFS listening on "))
				{
					sfsPort = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
				}
			}
			new Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
		}

		public string Get(string path)
		{
			using (HttpClient http = new HttpClient())
			{
				return http.GetStringAsync(Api + path).Result;
			}
		}

		/// <summary>
		/// A session of the member, as the platform would hand it in.
		/// </summary>
		public string SessionOf(string username)
		{
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new[] { KeyValuePair.Create("sid", string.Empty), KeyValuePair.Create("username", username), KeyValuePair.Create("password", username + "123") });
				string reply = http.PostAsync(Api + "api/Login", form).Result.Content.ReadAsStringAsync().Result;
				return JsonDocument.Parse(reply).RootElement.GetProperty("sid").GetString();
			}
		}

		internal static Process Run(string dll, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, dll) + "\" " + arguments)
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory
			};
			return Process.Start(start);
		}

		public void Dispose()
		{
			process.Kill(true);
			process.WaitForExit();
		}
	}

	public sealed class Host : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();
		int read;
		public readonly string prefs;

		/// <summary>
		/// An example host talking to the server; a fresh prefs file unless one is given (a restart).
		/// </summary>
		public Host(StubServer server, string prefs = null, string options = "")
		{
			if (prefs == null)
			{
				prefs = Path.GetTempFileName();
				File.Delete(prefs);
			}
			this.prefs = prefs;
			process = StubServer.Run("Example.dll", "--api " + server.Api + " --sfs-host 127.0.0.1 --sfs-port " + server.sfsPort + " --prefs " + prefs + " --debug " + options);
			DataReceivedEventHandler append = (s, e) =>
			{
				if (e.Data != null)
				{
					lock (output)
					{
						output.AppendLine(e.Data);
						Monitor.PulseAll(output);
					}
				}
			};
			process.OutputDataReceived += append;
			process.ErrorDataReceived += append;
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		/// <summary>
		/// Everything the host printed so far.
		/// </summary>
		public string Output
		{
			get { lock (output) { return output.ToString(); } }
		}

		public void Do(params string[] commands)
		{
			foreach (string command in commands)
			{
				process.StandardInput.WriteLine(command);
			}
		}

		/// <summary>
		/// Waits until the host shows the text and answers the screen it showed (with what the host
		/// printed since the last wait); fails with that screen when the text never comes.
		/// </summary>
		public string Expect(string text, int seconds = 20)
		{
			Do("waitfor " + text + " " + seconds);
			DateTime end = DateTime.Now.AddSeconds(seconds + 30);
			lock (output)
			{
				while (true)
				{
					string all = output.ToString();
					int found = all.IndexOf("\nFOUND " + text + Environment.NewLine, read);
					int timeout = all.IndexOf("\nTIMEOUT waiting for " + text + Environment.NewLine, read);
					if (found >= 0 || timeout >= 0 || DateTime.Now > end || process.HasExited)
					{
						int at = found >= 0 ? found : timeout >= 0 ? timeout : all.Length;
						string seen = all.Substring(read, at - read);
						read = Math.Min(all.Length, all.IndexOf('\n', at + 1) + 1);
						Assert.True(found >= 0, "Waited for \"" + text + "\", the host showed:\n" + seen);
						return seen;
					}
					Monitor.Wait(output, 500);
				}
			}
		}

		/// <summary>
		/// Waits until the host printed the text (a log line, an opened URL) the given number of times.
		/// </summary>
		public void Printed(string text, int times = 1, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			lock (output)
			{
				while (Count(output.ToString(), text) < times)
				{
					Assert.True(DateTime.Now < end && !process.HasExited, "Waited for \"" + text + "\" printed " + times + " times, the host printed:\n" + output);
					Monitor.Wait(output, 500);
				}
			}
		}

		public static int Count(string all, string text)
		{
			int n = 0;
			for (int at = all.IndexOf(text); at >= 0; at = all.IndexOf(text, at + text.Length))
			{
				n++;
			}
			return n;
		}

		/// <summary>
		/// The current screen.
		/// </summary>
		public string Show()
		{
			return Expect(":", 5);
		}

		public void LogIn(string username)
		{
			Expect("screen MainMenu");
			Do("call MainMenu.Login", "set LoginMenu.usernameInput " + username, "set LoginMenu.passwordInput " + username + "123", "call LoginMenu.OnLogin");
			Expect("bottom bar:");
			Printed("Joined room The Lobby");
		}

		/// <summary>
		/// Waits until the app closed itself.
		/// </summary>
		public void Exited()
		{
			Assert.True(process.WaitForExit(20000), "The host did not quit:\n" + Output);
		}

		public void Dispose()
		{
			try
			{
				Do("quit");
				if (!process.WaitForExit(5000))
				{
					process.Kill(true);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
