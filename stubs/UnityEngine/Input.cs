// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, Time, Screen.
// The host sets a frame's touches and keys (EngineHost.SetTouches / PressKey); they hold during the next Frame() only.
// The mouse is the first touch: button 0 is down while it is not Ended, its position is mousePosition.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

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

	// The keys the game reads.
	public enum KeyCode { Escape = 27, L = 108, R = 114, W = 119 }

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

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Ended; }

		internal static void Reset()
		{
			s_Touches = new Touch[0];
			s_Keys.Clear();
			s_MousePosition = Vector3.zero;
		}
	}

	// deltaTime is EngineHost.FrameStep: the game never changes timeScale. s_Time is game time since EngineHost.Reset.
	public static class Time
	{
		internal static double s_Time;
		internal static int s_FrameCount;

		public static float deltaTime { get { return EngineHost.FrameStep; } }
		public static float timeScale { get { return 1f; } }

		internal static void Reset() { s_Time = 0; s_FrameCount = 0; }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
		public static float dpi { get { return 326f; } }
	}
}
