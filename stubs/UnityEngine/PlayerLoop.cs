// Stand-in for the Unity engine's player loop: one Frame() call runs one frame of 1/60 s, calling the
// scripts' Awake, Start, FixedUpdate (0.02 s steps), Update, coroutines, LateUpdate and OnGUI by
// reflection, then the due destroys and a requested scene load. The host (example, tests) calls it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resume;
            public int frame;
        }

        internal static List<(Object target, double due)> destroys = new List<(Object, double)>();
        internal static List<Routine> routines = new List<Routine>();
        static int frames, fixedSteps;
        internal static bool inFrame;

        /// <summary>Destroys every object, kept ones too, and clears time, input, prefs and scene state.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToList()) Object.DestroyImmediate(g);
            destroys.Clear();
            routines.Clear();
            exceptions.Clear();
            frames = fixedSteps = 0;
            Time.time = 0;
            Input.Reset();
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
        }

        /// <summary>Takes a prefab out of the scene, as an asset: it runs nothing and only its clones live.</summary>
        public static GameObject Asset(GameObject prefab)
        {
            foreach (var child in prefab.transform.children) Asset(child.gameObject);
            GameObject.all.Remove(prefab);
            return prefab;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < System.Math.Max(1, (int)System.Math.Round(seconds * 60)); i++) Frame();
        }

        public static void Frame()
        {
            inFrame = true;
            frames++;
            Time.time = frames / 60f;
            Time.deltaTime = 1 / 60f;
            foreach (var b in Behaviours(false).Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (var b in Behaviours(true).Where(b => !b.started))
            {
                if (!b.gameObject.activeInHierarchy || !b.enabled || b.destroyed) continue;
                b.started = true;
                Call(b, "Start");
            }
            Time.deltaTime = 0.02f;
            while ((fixedSteps + 1) * 0.02 <= frames / 60.0 + 1e-9)
            {
                fixedSteps++;
                Each("FixedUpdate");
            }
            Time.deltaTime = 1 / 60f;
            Each("Update");
            foreach (var r in routines.ToList())
            {
                if (r.frame == frames || r.resume > Time.time + 1e-6 || !routines.Remove(r)) continue;
                Step(r);
            }
            Each("LateUpdate");
            GUI.labels.Clear();
            Each("OnGUI");
            foreach (var d in destroys.Where(d => d.due <= Time.time + 1e-6).ToList())
            {
                destroys.Remove(d);
                Object.DestroyImmediate(d.target);
            }
            Input.EndFrame();
            inFrame = false;
            SceneManager.LoadRequested();
        }

        internal static void Step(Routine r)
        {
            // Only a destroyed owner ends the coroutine. Unity also stops it when the owner's game
            // object is deactivated; here it keeps running.
            if (!r.owner || !Safely(() => r.steps.MoveNext())) return;
            r.frame = frames;
            // Only WaitForSeconds delays. Any other yielded value resumes the next frame, a nested
            // IEnumerator too, which Unity would run as a nested coroutine first.
            r.resume = Time.time + (r.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            routines.Add(r);
        }

        static IEnumerable<MonoBehaviour> Behaviours(bool enabledOnly) =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => !enabledOnly || b.enabled).ToList();

        static void Each(string method)
        {
            foreach (var b in Behaviours(true))
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, method);
        }

        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (method != null) Safely(() => method.Invoke(b, null) == null);
        }

        /// <summary>Like Unity, a script's exception is logged and the frame goes on; tests read the list.</summary>
        public static List<System.Exception> exceptions = new List<System.Exception>();

        static bool Safely(System.Func<bool> call)
        {
            try { return call(); }
            catch (System.Exception e)
            {
                var inner = e is TargetInvocationException ? e.InnerException : e;
                exceptions.Add(inner);
                Debug.Log(inner);
                return false;
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1 / 60f;
    }
}
