using UnityEngine;
using SimpleJSON;

namespace Jaltevel
{
    /// <summary>
    /// Settings shared by every scene, read once from Resources/settings and Resources/names.
    /// loaded stays false when either is missing, so the callers keep their inspector values.
    /// </summary>
    public static class GameMaster
    {
        public static bool loaded;
        public static bool local_game;
        public static bool start_server;

        public static JSONNode settings;
        public static JSONNode names;
        public static JSONNode server;

        public static void load_settings()
        {
            TextAsset settings_data = Resources.Load<TextAsset>("settings");
            if (settings_data == null)
            {
                Debug.Log("Resource settings not found");
                return;
            }

            TextAsset names_data = Resources.Load<TextAsset>("names");
            if (names_data == null)
            {
                Debug.Log("Resource names not found");
                return;
            }

            settings = JSON.Parse(settings_data.text);
            names = JSON.Parse(names_data.text);
            server = settings["server"];
            start_server = settings["start_server"];

            loaded = true;
        }
    }
}
