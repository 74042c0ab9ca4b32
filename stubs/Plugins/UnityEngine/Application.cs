// Stand-in for the Unity engine (UnityEngine.Application, Debug, Resources, TouchScreenKeyboard,
// SerializeField): OpenURL and LoadLevel print and remember, Quit only raises a flag the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// These are fixed values here. Unity takes both from the project's player settings.
		/// </summary>
		public static string productName { get; } = "Game";
		public static string version { get; } = "1.0";

		// Host-facing.
		public static bool quitRequested;

		public static readonly List<string> openedUrls = new List<string>();
		public static readonly List<string> loadedLevels = new List<string>();

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		public static void LoadLevel(string name)
		{
			loadedLevels.Add(name);
			Console.WriteLine("[LoadLevel] " + name);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("[Error] " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("[Exception] " + exception);
		}
	}

	public static class Resources
	{
		/// <summary>
		/// This is empty here. Unity unloads unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class TouchScreenKeyboard
	{
		public static bool visible
		{
			get { return false; }
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
