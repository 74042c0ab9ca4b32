// Stand-in for the Unity engine (UnityEngine.PlayerPrefs, JsonUtility): prefs kept in a JSON file the host names
// (PlayerPrefs.FilePath), loaded on first use and saved on every change; JsonUtility over System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Host-facing: the file the prefs persist to (set before first use).
		public static string FilePath = "PlayerPrefs.json";

		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static Store store;

		static Store Data
		{
			get
			{
				if (store == null)
				{
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
				}
				return store;
			}
		}

		static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Data.strings.Remove(key);
			Data.ints[key] = value;
			Save();
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Data.ints.Remove(key);
			Data.strings[key] = value;
			Save();
		}

		public static bool HasKey(string key)
		{
			return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
			Save();
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString
		};

		// Public fields, nested objects and arrays; fields missing in the JSON keep their defaults, and a missing
		// nested [Serializable] object is created empty, as Unity's serializer never leaves one null.
		public static T FromJson<T>(string json)
		{
			T value = JsonSerializer.Deserialize<T>(json, options);
			FillNested(value, 0);
			return value;
		}

		static void FillNested(object obj, int depth)
		{
			if (obj == null || depth > 10)
			{
				return;
			}
			foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				if (!type.IsClass || type == typeof(string) || type.IsArray || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null)
				{
					continue;
				}
				object nested = field.GetValue(obj);
				if (nested == null)
				{
					nested = Activator.CreateInstance(type);
					field.SetValue(obj, nested);
				}
				FillNested(nested, depth + 1);
			}
		}
	}
}
