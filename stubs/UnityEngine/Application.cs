// Stand-in for the Unity engine (UnityEngine): Application, AsyncOperation, WWW, yield instructions, Debug,
// Resources, SystemInfo. An Android device: isEditor is false. There is no network: a WWW ends next frame with an error and no texture.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get; internal set; }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static int targetFrameRate { get; set; }

		// Builds the scene that the host registered under that name, on the next frame.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.LoadSceneAsync(levelName); }

		public static void OpenURL(string url) { EngineHost.s_OpenedUrls.Add(url); }
		public static void Quit() { EngineHost.s_QuitRequested = true; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
	}

	public sealed class WWW
	{
		internal bool m_Done;

		public WWW(string url) { EngineHost.s_PendingWww.Add(this); }

		public Texture2D texture { get { return null; } }

		public string error { get { return m_Done ? "no network" : null; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		internal static void LogException(Exception exception) { Write("Exception", exception); }

		static void Write(string kind, object message) { Console.Error.WriteLine("[" + kind + "] " + message); }
	}

	public static class Resources
	{
		/// <summary>
		/// Done when returned here; in Unity the unload finishes on a later frame.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed here; in Unity each device has its own.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef"; } }
	}
}
