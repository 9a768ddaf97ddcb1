// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, Time, Screen.
// The host sets a frame's touches and keys (EngineHost.SetTouches / PressKey); they hold during the next Frame() only.
// The mouse is the first touch: button 0 is down while it is not Ended/Canceled, its position is mousePosition.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position;
		TouchPhase m_Phase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			m_FingerId = fingerId; m_Position = position; m_Phase = phase;
		}

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public static class Input
	{
		internal static Touch[] s_Touches = new Touch[0];
		internal static readonly System.Collections.Generic.HashSet<KeyCode> s_Keys = new System.Collections.Generic.HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;

		public static bool multiTouchEnabled { get; set; }

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Keys.Contains(key); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
		}
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Ended; }

		internal static void Reset()
		{
			s_Touches = new Touch[0];
			s_Keys.Clear();
			s_MousePosition = Vector3.zero;
			multiTouchEnabled = false;
		}
	}

	// deltaTime is EngineHost.FrameStep (times timeScale); time is game time since EngineHost.Reset.
	public static class Time
	{
		internal static double s_Time, s_RealTime;
		internal static int s_FrameCount;

		public static float deltaTime { get { return EngineHost.FrameStep * timeScale; } }
		public static float time { get { return (float)s_Time; } }
		public static float timeScale { get; set; }
		public static float realtimeSinceStartup { get { return (float)s_RealTime; } }

		static Time() { timeScale = 1f; }

		internal static void Reset() { s_Time = 0; s_RealTime = 0; s_FrameCount = 0; timeScale = 1f; }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
		public static float dpi { get { return 326f; } }
	}
}
