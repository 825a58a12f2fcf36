// Stand-in for the Unity engine: time, input, preferences, application, screen, log and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Frame time; the host advances it through Engine.Step.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime => 0.02f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
			timeScale = 1;
			frameCount = 0;
		}
	}

	public enum KeyCode { None, Return, Escape, Space, P }

	/// <summary>
	/// Buttons, keys and axes as the host holds them, with edges between frames.
	/// </summary>
	public static class Input
	{
		internal static readonly Dictionary<string, bool[]> _buttons = new Dictionary<string, bool[]>();
		internal static readonly Dictionary<string, bool[]> _keys = new Dictionary<string, bool[]>();
		internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		internal static void Set(Dictionary<string, bool[]> states, string name, bool held)
		{
			if (!states.TryGetValue(name, out bool[] s)) states[name] = s = new bool[2];
			s[0] = held;
		}

		private static bool[] Get(Dictionary<string, bool[]> states, string name) =>
			states.TryGetValue(name, out bool[] s) ? s : new bool[2];

		internal static void EndFrame()
		{
			foreach (var s in _buttons.Values) s[1] = s[0];
			foreach (var s in _keys.Values) s[1] = s[0];
		}

		internal static void Clear()
		{
			_buttons.Clear();
			_keys.Clear();
			_axes.Clear();
		}

		public static bool GetButton(string name) => Get(_buttons, name)[0];
		public static bool GetButtonDown(string name) => Get(_buttons, name)[0] && !Get(_buttons, name)[1];
		public static bool GetButtonUp(string name) => !Get(_buttons, name)[0] && Get(_buttons, name)[1];
		public static bool GetKeyDown(KeyCode key) => Get(_keys, key.ToString())[0] && !Get(_keys, key.ToString())[1];
		public static float GetAxisRaw(string name) => _axes.TryGetValue(name, out float v) ? v : 0;
	}

	/// <summary>
	/// Preferences kept for the life of the process.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> _prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) => _prefs.TryGetValue(key, out object v) ? (int)v : defaultValue;
		public static void SetInt(string key, int value) => _prefs[key] = value;
		public static void DeleteAll() => _prefs.Clear();
	}

	/// <summary>
	/// The application: its data folder (which the host may set) and quitting.
	/// </summary>
	public static class Application
	{
		public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();

		public static void Quit() => Engine.QuitRequested = true;
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	/// <summary>
	/// Keeps the resolution and mode last set.
	/// </summary>
	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static FullScreenMode fullScreenMode { get; private set; }

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreenMode = fullscreenMode;
		}
	}

	/// <summary>
	/// Writes log lines to standard output.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// A loaded scene.
	/// </summary>
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	/// <summary>
	/// Loads a scene at the end of the frame: the scene's objects are destroyed and its registered
	/// builder runs.
	/// </summary>
	public static class SceneManager
	{
		internal static int _active;

		public static Scene GetActiveScene() => new Scene { buildIndex = _active };

		public static void LoadScene(int sceneBuildIndex)
		{
			if (!Engine._scenes.ContainsKey(sceneBuildIndex)) throw new ArgumentException("Scene " + sceneBuildIndex + " is not registered");
			Engine._sceneToLoad = sceneBuildIndex;
		}
	}
}
