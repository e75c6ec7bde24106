// Stand-in for the game engine's input and immediate-mode GUI. The host sets the input state
// through the public fields and queues a GUI button click with GUILayout.QueueClick; drawn labels
// and buttons are printed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
	}

	public static class Input
	{
		public static bool[] mouseButtonHeld = new bool[5];
		public static bool[] mouseButtonDown = new bool[5];
		public static bool[] mouseButtonUp = new bool[5];
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button) { return mouseButtonHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseButtonDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseButtonUp[button]; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0f; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}

	public static class GUILayout
	{
		static readonly List<string> queued_clicks_ = new List<string>();

		/// <summary>The next Button drawn with this text reports one click.</summary>
		public static void QueueClick(string text) { queued_clicks_.Add(text); }

		public static void Label(string text) { Console.Out.WriteLine("[Label] " + text); }

		public static bool Button(string text)
		{
			Console.Out.WriteLine("[Button] " + text);
			return queued_clicks_.Remove(text);
		}

		public static void BeginHorizontal() {}
		public static void EndHorizontal() {}
	}
}
