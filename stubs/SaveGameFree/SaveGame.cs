// Stand-in for the Save Game Free asset (not available here): saves objects as JsonUtility JSON at Application.persistentDataPath/identifier.
using System;
using System.IO;
using UnityEngine;

namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
        public static SaveGamePath SavePath { get; set; } = SaveGamePath.PersistentDataPath;

        public static bool Exists(string identifier)
        {
            return File.Exists(PathOf(identifier));
        }

        public static void Save<T>(string identifier, T obj)
        {
            string path = PathOf(identifier);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, JsonUtility.ToJson(obj));
        }

        public static T Load<T>(string identifier, T defaultValue)
        {
            string path = PathOf(identifier);
            if (!File.Exists(path))
            {
                return defaultValue;
            }
            try
            {
                T loaded = JsonUtility.FromJson<T>(File.ReadAllText(path));
                return loaded == null ? defaultValue : loaded;
            }
            catch (Exception e)
            {
                Debug.LogError("Could not load " + identifier + ": " + e.Message);
                return defaultValue;
            }
        }

        static string PathOf(string identifier)
        {
            // SavePath is ignored and files always go under persistentDataPath; Save Game Free
            // picks the base folder from SavePath.
            return Application.persistentDataPath + "/" + identifier;
        }
    }
}
