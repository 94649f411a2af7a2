// Stand-in of the Unity engine API: the application's folders, PlayerPrefs and JsonUtility.
// The folders come from the settings GAME_DATA_DIR and GAME_CACHE_DIR (environment variables).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => Folder("GAME_DATA_DIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data"));

        public static string temporaryCachePath => Folder("GAME_CACHE_DIR", Path.Combine(Path.GetTempPath(), "game-cache"));

        public static string identifier => "com.example.game";

        /// <summary>There is no browser here: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);

        static string Folder(string setting, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(setting) ?? fallback;
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>Kept in a file in the data folder, so the values last from one start to the next.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        internal static void Reload() => values = null;

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out string value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>JSON of an object's public fields.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        /// <summary>Sets the fields that the JSON names; text that is not a JSON object throws ArgumentException.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON parse error: not an object");
                foreach (FieldInfo field in objectToOverwrite.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (document.RootElement.TryGetProperty(field.Name, out JsonElement value))
                        field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType, options));
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
