// Stand-in for the Unity engine (UnityEngine), not Unity's code: time, screen, PlayerPrefs, logging,
// scenes, yield instructions, attributes and a stand-in for the platform's sign-in service (Social).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		/// <summary>
		/// fullscreen is ignored here, whereas Unity also switches full-screen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	/// <summary>Kept in a JSON file, so a later start reads what an earlier one wrote.</summary>
	public static class PlayerPrefs
	{
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.identifier, "prefs.json");
		static Dictionary<string, string> values;

		/// <summary>Stand-in only: where the values are kept.</summary>
		public static string FilePath
		{
			get => path;
			set { path = value; values = null; }
		}

		// Each value is stored with a leading type letter: i for int, s for string.
		static Dictionary<string, string> Values => values ??= File.Exists(path)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
			: new Dictionary<string, string>();

		static string Get(string key, char type) => Values.TryGetValue(key, out string v) && v[0] == type ? v.Substring(1) : null;

		/// <summary>
		/// Every change rewrites the whole file straight away. Unity keeps changes in memory until
		/// Save or a normal quit.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
		public static void SetInt(string key, int value) => Set(key, "i" + value);
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static void SetString(string key, string value) => Set(key, "s" + value);
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, JsonSerializer.Serialize(Values));
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static string identifier => "com.example.catarena";

		/// <summary>There is no browser: the address is printed.</summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	}

	public static class Resources
	{
		/// <summary>There are no assets: an object of the type, named after the path.</summary>
		public static T Load<T>(string path) where T : Object
		{
			T asset = (T)Activator.CreateInstance(typeof(T));
			asset.name = path;
			return asset;
		}

		/// <summary>
		/// This does nothing here. Unity frees assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	/// <summary>A scene load; it rises over frames and holds at 0.9 until activation is allowed.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation = true;

		internal void Advance()
		{
			progress = Math.Min(0.9f, progress + 0.3f);
			if (progress < 0.9f || !allowSceneActivation) return;
			Engine.loading = null;
			SceneManagement.SceneManager.Activate(sceneName);
			progress = 1f;
			isDone = true;
		}
	}

	/// <summary>Stand-in for the platform's sign-in service: signing in always succeeds, and reports are kept in memory and logged.</summary>
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: signed in");
				callback?.Invoke(true);
			}
		}

		static LocalUser user = new LocalUser();
		static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public static ILocalUser localUser => user;

		internal static void Clear()
		{
			user = new LocalUser();
			scores.Clear();
			progress.Clear();
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated) scores[board] = score;
			Debug.Log("Social: score " + score + " to " + board + (user.authenticated ? "" : " refused, not signed in"));
			callback?.Invoke(user.authenticated);
		}

		public static void ReportProgress(string achievementId, double value, Action<bool> callback)
		{
			if (user.authenticated) progress[achievementId] = value;
			Debug.Log("Social: achievement " + achievementId + " at " + value + (user.authenticated ? "" : " refused, not signed in"));
			callback?.Invoke(user.authenticated);
		}

		public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboards " + string.Join(", ", scores.Select(s => s.Key + "=" + s.Value)));

		public static void ShowAchievementsUI() => Debug.Log("Social: achievements " + string.Join(", ", progress.Select(p => p.Key + "=" + p.Value)));
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static AsyncOperation LoadSceneAsync(string sceneName) =>
			Engine.loading = new AsyncOperation { sceneName = sceneName };

		// The scene before goes, except what DontDestroyOnLoad keeps; then sceneLoaded builds the new one.
		internal static void Activate(string sceneName)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.transform.parent == null && !go.keep) Object.Destroy(go);
			sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
		}

		internal static void Clear() => sceneLoaded = null;
	}
}
