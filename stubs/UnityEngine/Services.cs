// Stand-in for the Unity engine's services (UnityEngine: Application, Time, Input, Screen, SystemInfo,
// QualitySettings, PlayerPrefs, Physics, LayerMask, Resources, Debug, inspector attributes),
// written for this project's scripts.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>The host's data folder (EngineHost.Reset sets it).</summary>
		public static string persistentDataPath { get; internal set; } = Path.GetFullPath("save");
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>Set by the host: online or offline.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Loads the scene the host registered under this name, at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
		/// <summary>
		/// Only prints the URL, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
		/// <summary>
		/// Only prints, whereas Unity closes the player here.
		/// </summary>
		public static void Quit() { Console.WriteLine("Application.Quit"); }
	}

	/// <summary>Simulated clocks that EngineHost.Frame advances.</summary>
	public static class Time
	{
		internal static double now, real, levelStart;
		static float dt, udt;

		public static float timeScale { get; set; } = 1f;
		internal static int frameCount;
		public static float deltaTime { get { return dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			udt = frameTime;
			dt = frameTime * timeScale;
			now += dt;
			real += frameTime;
		}
	}

	/// <summary>Mouse input as fed by EngineHost.SetMouse, read once per frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.frameMousePos; } }
		/// <summary>
		/// Only button 0 can read as pressed in this stub, unlike Unity, which also reports buttons
		/// 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.frameMouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.mouseUp; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920, where Unity reports the actual screen size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static int sleepTimeout { get; set; } = -2; // the system setting
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed value, where Unity reports the device's memory.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		/// <summary>
		/// Only stores the index and applies no settings, unlike Unity.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
	}

	/// <summary>Key-value settings kept in PlayerPrefs.txt in persistentDataPath, read on first use.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = KeyValueFile.Read(FilePath);
				}
				return values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return KeyValueFile.GetInt(Values, key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			KeyValueFile.SetInt(Values, key, value);
			// Writes the whole file on every set, whereas Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			KeyValueFile.Write(FilePath, Values);
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		/// <summary>Nearest enabled BoxCollider on an active object in the mask that the ray enters.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject g in EngineHost.objects)
			{
				if (((1 << g.layer) & layerMask) == 0 || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					var box = c as BoxCollider;
					float d;
					if (box != null && box.enabled && Hit(box, ray, out d) && d <= maxDistance && d < best)
					{
						best = d;
						hitInfo = new RaycastHit { collider = box };
					}
				}
			}
			return best != float.MaxValue;
		}

		static bool Hit(BoxCollider box, Ray ray, out float dist)
		{
			dist = 0f;
			Transform t = box.transform;
			Vector3 s = Vector3.Scale(t.lossyScale, box.size);
			float[] half = { Math.Abs(s.x) / 2f, Math.Abs(s.y) / 2f, Math.Abs(s.z) / 2f };
			if (half[0] < 1e-6f || half[1] < 1e-6f) return false;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 lo = inv * (ray.origin - t.position), ld = inv * ray.direction;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z };
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > half[i]) return false;
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmin > tmax || tmin < 0f) return false;
			dist = tmin;
			return true;
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "8_GamePaly", "NoRender" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	/// <summary>Loads assets from the Resources folder beside the program (null when absent).</summary>
	public static class Resources
	{
		static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg" };

		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (string.IsNullOrEmpty(path) || !Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
				bool image = Array.IndexOf(imageTypes, Path.GetExtension(file).ToLowerInvariant()) >= 0;
				// Only Sprite and TextAsset can load in this stub, and any other type gives null,
				// while Unity also loads other asset types such as AudioClip.
				if (image && typeof(T) == typeof(Sprite)) return new Sprite { name = name } as T;
				if (!image && typeof(T) == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = name } as T;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		internal static void LogError(object message) { Console.WriteLine("Error: " + message); }
		internal static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public readonly float height;
		public SpaceAttribute(float height) { this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
