// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a plain sign-in/share service that signs in
// at once, prints and remembers shared links. Only the members ExtendedMenu uses.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		/// <summary>
		/// The permissions are ignored and login always succeeds with no prompt, unlike the real
		/// SDK.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			IsLoggedIn = true;
			callback(new Result("{\"access_token\":\"" + Guid.NewGuid().ToString("N") + "\"}"));
		}

		public static readonly List<string> sharedLinks = new List<string>();

		/// <summary>
		/// photoURL is ignored and no share dialog opens.
		/// </summary>
		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			string shared = contentURL.OriginalString + " | " + contentTitle + " | " + contentDescription;
			sharedLinks.Add(shared);
			Console.WriteLine("[FB.ShareLink] " + shared);
			callback(new Result("{\"posted\":true}"));
		}

		class Result : ILoginResult, IShareResult
		{
			public Result(string rawResult)
			{
				RawResult = rawResult;
			}

			public string Error { get { return null; } }
			public bool Cancelled { get { return false; } }
			public string RawResult { get; private set; }
		}
	}
}
