// Stand-in for the Unity engine (not rebuilt): time, input, screen, application, logging, PlayerPrefs, layers, WWW, Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine {
	public static class Time {
		public static float time { get { return (float)Engine.s_time; } }
		public static float deltaTime { get { return Engine.frameTime * Engine.s_timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.frameTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.s_realtime; } }
		public static float timeScale { get { return Engine.s_timeScale; } set { Engine.s_timeScale = value; } }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 640 by 960 in this stub whatever the display, unlike Unity, which reports the
		/// real screen size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application {
		// A desktop: the keyboard steers.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Always true here, while in Unity this is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int loadedLevel { get { return Engine.s_loadedLevel; } }
		public static string loadedLevelName { get { return Engine.s_loadedLevelName; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
		// The device opens the URL: shown whatever the log setting.
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
	}

	public static class Debug {
		static void Write(string prefix, object message) { if (!Engine.mute) Console.WriteLine(prefix + message); }
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
	}

	// In memory; Save() writes them to Engine.prefsPath, one "type<TAB>key<TAB>value" line each.
	public static class PlayerPrefs {
		static Dictionary<string, object> s_prefs = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { s_prefs[key] = value; }
		public static void SetFloat(string key, float value) { s_prefs[key] = value; }
		public static void SetString(string key, string value) { s_prefs[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return s_prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return s_prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return s_prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void DeleteKey(string key) { s_prefs.Remove(key); }
		public static void DeleteAll() { s_prefs.Clear(); }

		public static void Save() {
			// With no Engine.s_prefsPath set, Save keeps the values only in memory, unlike Unity,
			// which writes them to the platform's storage.
			if (Engine.s_prefsPath == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in s_prefs) {
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string value = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(Engine.s_prefsPath, sb.ToString());
		}
		internal static void Load(string path) {
			s_prefs.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path)) {
				string[] f = line.Split('\t');
				if (f.Length != 3) continue;
				string key = Unescape(f[1]), value = Unescape(f[2]);
				if (f[0] == "i") s_prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (f[0] == "f") s_prefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else s_prefs[key] = value;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
		public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
	}

	public static class Input {
		public static bool GetKey(KeyCode key) { return Engine.s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.s_keysDown.Contains(key); }
		public static bool anyKeyDown { get { return Engine.s_keysDown.Count > 0 || Array.IndexOf(Engine.s_mouseDown, true) >= 0; } }
		public static bool GetMouseButton(int button) { return Engine.s_mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return Engine.s_mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return Engine.s_mouseUp[button]; }
		public static Vector3 mousePosition { get { return Engine.s_mousePos; } }
		public static int touchCount { get { return Engine.s_touches.Length; } }
		public static Touch GetTouch(int index) { return Engine.s_touches[index]; }
	}

	public struct LayerMask {
		int m_mask;
		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_mask = mask; return m; }
		public static int NameToLayer(string layerName) { int i; return layerName != null && Engine.s_layers.TryGetValue(layerName, out i) ? i : -1; }
	}

	// A file:// URL or a plain path loads at once when the file exists; this machine has no network, so any other URL ends with an error.
	public sealed class WWW {
		readonly string m_url;
		public string error { get; private set; }
		/// <summary>
		/// Always true, since the constructor finishes all its work at once, whereas a Unity WWW
		/// loads in the background and sets isDone later.
		/// </summary>
		public bool isDone { get { return true; } }
		public WWW(string url) {
			m_url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url.Contains("://") ? null : url;
			if (path == null) error = "Could not resolve host: " + url;
			else if (!File.Exists(path)) error = "Couldn't open file " + path;
		}
		// Only the file's name is kept: nothing is drawn.
		public Texture2D texture { get { Texture2D t = new Texture2D(); t.name = m_url; return t; } }
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}

	public static class Social {
		internal static SocialPlatforms.LocalUser s_user = new SocialPlatforms.LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return s_user; } }
		/// <summary>
		/// Only logs the call and shows no leaderboard, unlike Unity, which opens the platform's
		/// UI.
		/// </summary>
		public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
		/// <summary>
		/// Nothing is sent anywhere: the callback gets only whether the local user is signed in.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Debug.Log("Social.ReportProgress: " + achievementID + " " + progress);
			if (callback != null) callback(s_user.authenticated);
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
		string userName { get; }
		string id { get; }
	}

	// Game Center, a sign-in service: answers what the host set in Engine.gameCenterAnswer.
	internal sealed class LocalUser : ILocalUser {
		public bool authenticated { get; private set; }
		public bool underage { get { return false; } }
		public string userName { get { return authenticated ? "Player" : ""; } }
		public string id { get { return authenticated ? "G:1" : "0"; } }
		public void Authenticate(Action<bool> callback) {
			authenticated = Engine.gameCenterAnswer;
			Debug.Log("Social.localUser.Authenticate: " + authenticated);
			if (callback != null) callback(authenticated);
		}
	}
}
