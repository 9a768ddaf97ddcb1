// Part of the plugin stand-ins (Prime31 and Facebook), standing in for the native side's answers:
// a plugin's answer reaches the game on a later frame, not inside the call that asked (the game
// subscribes to some events just after asking, e.g. PurchaseUtility after GoogleIAB.init). An answer
// queued with Later runs in the next frame's Update of a hidden object made for this on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInCallbacks : MonoBehaviour
{
	private static StandInCallbacks _runner;
	private readonly List<Action> _queue = new List<Action>();

	internal static void Later(Action answer)
	{
		if (_runner == null)
		{
			GameObject go = new GameObject("PluginStandInCallbacks");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<StandInCallbacks>();
		}
		_runner._queue.Add(answer);
	}

	void Update()
	{
		Action[] answers = _queue.ToArray();
		_queue.Clear();
		foreach (Action answer in answers)
			answer();
	}
}
