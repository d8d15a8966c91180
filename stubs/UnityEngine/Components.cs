// Stand-in for the Unity engine's devices and renderer: cameras, lights, sound, particles, animation,
// physics bodies, materials and immediate GUI. They hold the state the scripts set; nothing is drawn or
// played.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour { public float farClipPlane = 1000; }

    public class Light : Behaviour { }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour { public float speed = 1; }

    public class AudioClip : Object { }

    public class Material : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>The one-shots played, oldest first.</summary>
        public List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// This stub only records the clip, ignores volumeScale and plays nothing, whereas Unity
        /// plays the clip scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class ParticleSystem : Component { public float emissionRate; }

    public class AnimationState
    {
        public string name;
        public float speed = 1;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public List<AnimationState> states = new List<AnimationState> { new AnimationState { name = "Default" } };
        public string played;
        public bool isPlaying;
        public void Play() => Play(states[0].name);

        /// <summary>
        /// Any name is recorded as played here, unlike Unity, which returns false and plays nothing
        /// for a name it has no clip for.
        /// </summary>
        public void Play(string animation)
        {
            played = animation;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class Renderer : Component { public bool enabled = true; }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
        public Vector3 force;
        public void AddForce(Vector3 push) => force += push;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    public class Collision { public ContactPoint[] contacts; }

    public struct ContactPoint { public Collider thisCollider, otherCollider; }

    public static class RenderSettings
    {
        public static Material skybox;
        public static bool fog;
        public static Color fogColor;
        public static float fogEndDistance;
    }

    public class GUIStyle { }

    public static class GUI
    {
        /// <summary>The labels drawn this frame.</summary>
        public static List<string> labels = new List<string>();
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }
}
