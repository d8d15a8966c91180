// Stand-in for the Unity engine's platform services: screen, application, PlayerPrefs (in memory, saved
// as key=value lines to the file the host names), Debug.Log (to the log file the host names).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        static string file;

        /// <summary>The host's side: reads the file, and Save writes to it from now on.</summary>
        public static void Open(string path)
        {
            file = path;
            prefs.Clear();
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
                prefs[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static string GetString(string key) => prefs.TryGetValue(key, out var value) ? value : "";
        public static int GetInt(string key) => int.TryParse(GetString(key), out var value) ? value : 0;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void SetInt(string key, int value) => prefs[key] = value.ToString();

        /// <summary>
        /// This also forgets the file, so Save writes nothing until Open is called again; Unity's
        /// DeleteAll only removes the keys.
        /// </summary>
        public static void DeleteAll()
        {
            prefs.Clear();
            file = null;
        }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static string logFile;

        public static void Log(object message)
        {
            // Without a logFile the message is dropped, where Unity would print it to the console.
            if (logFile != null) File.AppendAllText(logFile, message + "\n");
        }
    }

    public class UnityException : System.Exception { }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }
}
