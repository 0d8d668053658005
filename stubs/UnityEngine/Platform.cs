// Stand-in for the Unity engine (UnityEngine): input, application, screen, log and saved
// settings. The host sets what a device would report (pointer, keys, platform, network,
// orientation); nothing here reaches a real device.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
        Escape
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>The device's input as the host sets it; a key counts as down or up for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>Whether the host holds the pointer (mouse button 0) down.</summary>
        public static bool pointerHeld { get; set; }

        public static DeviceOrientation deviceOrientation { get; set; }

        public static int touchCount
        {
            // Always 0 in this stub, unlike Unity on a touch device; pointer input comes only
            // through mousePosition and pointerHeld.
            get { return 0; }
        }

        public static bool GetMouseButton(int button)
        {
            // Buttons other than 0 always read as up here, whereas Unity reports each real mouse
            // button.
            return button == 0 && pointerHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static void PressKey(KeyCode key)
        {
            down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            pointerHeld = false;
            mousePosition = new Vector3();
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            // Logs and raises Engine.quitRequested instead of closing the application as a built
            // Unity player does.
            Debug.Log("Application.Quit");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, where Unity would open it in the system's browser.
            Debug.Log("OpenURL " + url);
        }

        /// <summary>There is no renderer: the file is a blank PNG of the screen size times superSize.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int width = Screen.width * Math.Max(superSize, 1), height = Screen.height * Math.Max(superSize, 1);
            using (FileStream file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, width);
                WriteBigEndian(header, 4, height);
                header[8] = 8;
                WriteChunk(file, "IHDR", header);
                MemoryStream pixels = new MemoryStream();
                using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                {
                    byte[] row = new byte[width + 1];
                    for (int y = 0; y < height; y++)
                    {
                        zlib.Write(row);
                    }
                }
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
            Debug.Log(string.Format("CaptureScreenshot {0} {1}x{2}", filename, width, height));
        }

        private static void WriteChunk(Stream file, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            WriteBigEndian(chunk, data.Length + 8, (int)~crc);
            file.Write(chunk);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that the host may change, unlike Unity, where these are read-only and report
        /// the real screen.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    /// <summary>
    /// Saved settings, kept in a file so they outlive a run: by default outside the repository, or
    /// where PLAYERPREFS_FILE points; the host and tests may set path.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "stones-game", "playerprefs.json");
        private static Dictionary<string, string> values;

        public static string path
        {
            get { return file; }
            set
            {
                file = value;
                values = null;
            }
        }

        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each change is written to the file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or a normal quit.
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(file) && new FileInfo(file).Length > 0
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)));
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }
}
