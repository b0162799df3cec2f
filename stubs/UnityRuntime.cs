// Stand-in for the game engine's device and platform classes (UnityEngine): Screen, Time and Input
// hold values that a host sets; Debug, Application and the Android bridge record what the viewer
// asks of them, so that a host can print or answer it. The Android host program itself (its
// browser screen) is not rebuilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
	}

	public enum KeyCode { C, E }

	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void Reset()
		{
			axes.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}
	}

	public static class Debug
	{
		public static readonly List<string> logs = new List<string>();
		public static void Log(object message) { logs.Add(message == null ? "Null" : message.ToString()); }
	}

	public static class Application
	{
		public static bool isWebPlayer { get { return false; } }
		public static bool quitCalled;
		public static readonly List<string> openedURLs = new List<string>();

		public static void Quit() { quitCalled = true; }
		public static void OpenURL(string url) { openedURLs.Add(url); }

		internal static void Reset()
		{
			quitCalled = false;
			openedURLs.Clear();
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	// Each Call is recorded as the method's name and its arguments.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

		public void Call(string methodName, params object[] args)
		{
			calls.Add(new KeyValuePair<string, object[]>(methodName, args));
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }

		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
		{
			return new T();
		}
	}
}
