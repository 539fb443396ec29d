// Stand-in for Unity's PlayerPrefs: string preferences kept in a JSON file (playerprefs.json) in the folder
// that the environment variable PLAYERPREFS_DIR names, or else in "unity-player-prefs" under the user's
// local application data. Unity writes on quit or Save(); here each SetString writes the file at once, so
// the preferences survive a killed process. Host.Reset calls Reload, which reads the file again from the
// folder that the variable names then.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string DirectoryVariable = "PLAYERPREFS_DIR";
        const string FileName = "playerprefs.json";

        static Dictionary<string, string> s_Values;
        static string s_Path;

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null) Reload();
                return s_Values;
            }
        }

        /// <summary>The folder of the preferences file: $PLAYERPREFS_DIR, else one under local application data.</summary>
        static string Folder()
        {
            var folder = Environment.GetEnvironmentVariable(DirectoryVariable);
            if (!string.IsNullOrEmpty(folder)) return folder;
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
            return Path.Combine(root, "unity-player-prefs");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        /// <summary>Writes the preferences file (SetString already does); through a temporary file, so a killed process leaves the old file or the new one.</summary>
        public static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            var temp = s_Path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            File.Move(temp, s_Path, true);
        }

        /// <summary>Forgets what is cached and reads the file again from the folder that PLAYERPREFS_DIR names now.</summary>
        internal static void Reload()
        {
            s_Path = Path.Combine(Folder(), FileName);
            s_Values = new Dictionary<string, string>();
            if (!File.Exists(s_Path)) return;
            try
            {
                var read = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(s_Path));
                if (read != null) s_Values = read;
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + s_Path + ": " + e.Message);
            }
        }
    }
}
