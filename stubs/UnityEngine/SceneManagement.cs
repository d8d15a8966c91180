// Stand-in for Unity's scene management, analytics and audio namespaces. The host registers a builder
// for each scene name; a load destroys every object not kept by DontDestroyOnLoad, builds the scene
// (an unknown name gives an empty one), makes it active and raises activeSceneChanged. A load asked for
// during a frame happens at the end of that frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string requested;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static void Register(string name, Action build) => builders[name] = build;
        public static Scene GetActiveScene() => active;
        public static void LoadSceneAsync(string name) => LoadScene(name);

        public static void LoadScene(string name)
        {
            requested = name;
            if (!PlayerLoop.inFrame) LoadRequested();
        }

        internal static void LoadRequested()
        {
            if (requested == null) return;
            var name = requested;
            requested = null;
            foreach (var g in GameObject.all.Where(g => !Root(g).keep).ToList()) Object.DestroyImmediate(g);
            var previous = active;
            active = new Scene { name = name };
            if (builders.TryGetValue(name, out var build)) build();
            activeSceneChanged?.Invoke(previous, active);
        }

        static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);

        internal static void Reset()
        {
            activeSceneChanged = null;
            requested = null;
            active = default;
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics " + eventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
