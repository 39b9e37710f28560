using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using UnityEngine;

namespace IxlaVel.Gaming.Engine
{
	/// <summary>
	/// The engine's shared state and helpers: the input layer, real-time waits, the network
	/// state, XML serialization and the player's data files.
	/// </summary>
	public static class GameEngine
	{
		/// <summary>
		/// Name of the layer whose Buttons answer. "Wait" matches no Button, so it blocks them all.
		/// </summary>
		public static string CurrentLayer = string.Empty;

		public static bool IsSFXPaused;

		/// <summary>
		/// Waits the given seconds of real time, so a paused time scale does not stretch it.
		/// </summary>
		public static IEnumerator Wait(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end)
			{
				yield return null;
			}
		}

		public static bool IsInternetConnection()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static string Serialize(Type type, object obj, SerializationType serializationType)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, obj);
				return writer.ToString();
			}
		}

		public static object Deserialize(Type type, string text, SerializationType serializationType)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			using (StringReader reader = new StringReader(text))
			{
				return serializer.Deserialize(reader);
			}
		}

		/// <summary>
		/// Writes the text to the file named by the key in Application.persistentDataPath.
		/// </summary>
		public static bool SavePlayerData(string key, string text)
		{
			System.IO.File.WriteAllText(PlayerDataPath(key), text);
			return true;
		}

		/// <summary>
		/// Reads the file named by the key into text; false when there is none.
		/// </summary>
		public static bool LoadPlayerData(string key, ref string text)
		{
			string path = PlayerDataPath(key);
			if (!System.IO.File.Exists(path))
			{
				return false;
			}
			text = System.IO.File.ReadAllText(path);
			return true;
		}

		static string PlayerDataPath(string key)
		{
			return Path.Combine(Application.persistentDataPath, key + ".dat");
		}

		/// <summary>
		/// Downloads the file named by the local parameter SPEED_CHECK_URL, waiting at most
		/// timeoutSeconds, and returns the speed in bytes per second: 0 when no URL is set or the
		/// download fails.
		/// </summary>
		public static SpeedCheckResult CheckSpeed(int timeoutSeconds)
		{
			SpeedCheckResult result = new SpeedCheckResult();
			string url = PluginManager.GetLocalParameter("SPEED_CHECK_URL");
			if (!string.IsNullOrEmpty(url))
			{
				try
				{
					using (HttpClient client = new HttpClient())
					{
						client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
						Stopwatch watch = Stopwatch.StartNew();
						byte[] data = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
						double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
						result.Speed = data.Length / seconds;
					}
				}
				catch (Exception)
				{
					result.Speed = 0;
				}
			}
			result.Class = SpeedCheckResult.ClassOf(result.Speed);
			return result;
		}
	}
}
