using UnityEngine;

// The game's log helpers: warnings and errors go to the engine's log.
public static class Utils
{
	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	/// <summary>
	/// TransitionNode's debug traces also go here, so not every entry is a failure.
	/// </summary>
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
