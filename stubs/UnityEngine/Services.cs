// Stand-in for UnityEngine's static services: Debug, Application, Screen, QualitySettings, SystemInfo, Cursor, RenderSettings and ScreenCapture (the engine is not available here). Screen and QualitySettings keep their values in PlayerPrefs from one run to the next, as Unity's player does.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + kind + "] " + text);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer
    }

    public static class Application
    {
        private const string DataDirVariable = "GAME_DATA_DIR";
        private const string DataDirName = "arcade-car-game";

        public static int targetFrameRate { get; set; } = -1;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// The path comes from the environment variable named above, or else from the local
        /// application data folder (the temp folder if that is empty), and the folder is created on
        /// every read; Unity builds it from the company and product names instead.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataDirVariable);
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    if (string.IsNullOrEmpty(home))
                    {
                        home = Path.GetTempPath();
                    }
                    path = Path.Combine(home, DataDirName);
                }
                path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        /// <summary>
        /// The URL is only logged, whereas Unity opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static readonly Resolution[] Sizes =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };

        private const string WidthKey = "Screenmanager Resolution Width";
        private const string HeightKey = "Screenmanager Resolution Height";
        private const string ModeKey = "Screenmanager Fullscreen mode";

        /// <summary>
        /// Width and height are the values last saved by SetResolution (1920 by 1080 when none
        /// parse), not the size of a real window as in Unity.
        /// </summary>
        public static int width
        {
            get { return Saved(WidthKey, 1920); }
        }

        public static int height
        {
            get { return Saved(HeightKey, 1080); }
        }

        public static bool fullScreen
        {
            get { return Saved(ModeKey, 1) != 3; }
        }

        public static float dpi
        {
            get { return 96f; }
        }

        /// <summary>
        /// A fixed list of six 60 Hz sizes, where Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get { return (Resolution[])Sizes.Clone(); }
        }

        /// <summary>
        /// Only the three preferences are written, whereas Unity also resizes the window or
        /// switches the display mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            PlayerPrefs.SetString(WidthKey, width.ToString());
            PlayerPrefs.SetString(HeightKey, height.ToString());
            PlayerPrefs.SetString(ModeKey, fullscreen ? "1" : "3");
        }

        internal static int Saved(string key, int value)
        {
            return int.TryParse(PlayerPrefs.GetString(key), out int saved) ? saved : value;
        }
    }

    public static class QualitySettings
    {
        private static readonly string[] Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private const string LevelKey = "UnityGraphicsQuality";

        public static string[] names
        {
            get { return (string[])Names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return Screen.Saved(LevelKey, 3);
        }

        /// <summary>
        /// The index is clamped to the six names and saved, and applyExpensiveChanges is ignored;
        /// Unity applies the level's rendering settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            PlayerPrefs.SetString(LevelKey, Math.Clamp(index, 0, Names.Length - 1).ToString());
        }
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public enum NPOTSupport
    {
        None,
        Restricted,
        Full
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string processorType
        {
            get { return ReadCpuModel() ?? RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string deviceModel
        {
            get { return ReadFirstLine("/sys/class/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(); }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        /// <summary>
        /// The graphics members from here on give fixed zeros, "None" and false, where Unity
        /// reports the actual graphics device and its features.
        /// </summary>
        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static string graphicsDeviceName
        {
            get { return "None"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "None"; }
        }

        public static int graphicsDeviceID
        {
            get { return 0; }
        }

        public static int graphicsDeviceVendorID
        {
            get { return 0; }
        }

        public static int graphicsShaderLevel
        {
            get { return 0; }
        }

        public static int graphicsPixelFillrate
        {
            get { return 0; }
        }

        public static int maxTextureSize
        {
            get { return 0; }
        }

        public static int supportedRenderTargetCount
        {
            get { return 0; }
        }

        public static NPOTSupport npotSupport
        {
            get { return NPOTSupport.None; }
        }

        public static bool supports3DTextures
        {
            get { return false; }
        }

        public static bool supportsComputeShaders
        {
            get { return false; }
        }

        public static bool supportsInstancing
        {
            get { return false; }
        }

        public static bool supportsShadows
        {
            get { return false; }
        }

        public static bool supportsRenderTextures
        {
            get { return false; }
        }

        public static bool supportsImageEffects
        {
            get { return false; }
        }

        public static bool supportsAccelerometer
        {
            get { return false; }
        }

        public static bool supportsGyroscope
        {
            get { return false; }
        }

        public static bool supportsLocationService
        {
            get { return false; }
        }

        public static bool supportsVibration
        {
            get { return false; }
        }

        private static string ReadCpuModel()
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo"))
                {
                    return null;
                }
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    if (line.StartsWith("model name", StringComparison.Ordinal))
                    {
                        int colon = line.IndexOf(':');
                        if (colon >= 0)
                        {
                            return line.Substring(colon + 1).Trim();
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return null;
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    string text = File.ReadAllText(path).Trim();
                    return text.Length > 0 ? text : null;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return null;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class ScreenCapture
    {
        private static readonly byte[] BlankPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0x00, 0x02, 0x00,
            0x00, 0x05, 0x00, 0x01, 0xE9, 0xFA, 0xDC, 0xD8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
            0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>
        /// The fixed BlankPng bytes are written at once, whatever is on screen, where Unity
        /// captures the rendered frame at the end of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.GetFullPath(filename);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(path, BlankPng);
        }
    }
}
