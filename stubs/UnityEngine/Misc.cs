// Stand-in for Unity's Camera, Canvas, renderers, audio, animation, particles and inspector attributes (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveObjects())
                    if (go.tag == "MainCamera" && go.Existing(typeof(Camera)) is Camera c && c.enabled) return c;
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get; set; } = 720f / 1280f;
        /// <summary>
        /// The pixel size is fixed at 720×1280, unlike Unity, where it follows the screen or render
        /// target the camera draws to.
        /// </summary>
        public int pixelWidth { get { return 720; } }
        public int pixelHeight { get { return 1280; } }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class CanvasRenderer : Component { }

    public class Renderer : Component
    {
        [NonSerialized] bool ownsMaterial;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get
            {
                if (!ownsMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = "Default-Material" }; ownsMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        // A blank placeholder for missing sound lasts a few seconds, so the code's timers on clip lengths run as with real clips.
        public float length { get; internal set; } = 5f;
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> playing = new List<AudioSource>();
        [NonSerialized] bool isOn;
        [NonSerialized] float position;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return isOn; } }
        public float time { get { return position; } set { position = Math.Max(0f, value); } }
        public AudioClip LastOneShot { get; private set; }
        public float LastOneShotVolume { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            if (position >= clip.length) position = 0f;
            isOn = true;
            if (!playing.Contains(this)) playing.Add(this);
        }
        public void Pause() { isOn = false; }
        public void Stop() { isOn = false; position = 0f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// PlayOneShot only records the clip and volume and produces no sound, unlike Unity, which
        /// plays the clip over this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { LastOneShot = clip; LastOneShotVolume = volumeScale; }

        internal static void Advance(float dt)
        {
            playing.RemoveAll(a => a.destroyed || !a.isOn);
            foreach (AudioSource a in playing.ToArray())
            {
                if (!a.enabled || !a.go.Live) continue;
                float length = a.clip != null ? a.clip.length : 0f;
                a.position += dt;
                if (a.position < length) continue;
                if (a.loop && length > 0f) a.position %= length;
                else a.Stop();
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        public string LastPlayed { get; private set; }
        public int PlayCount { get; private set; }
        /// <summary>
        /// isPlaying stays false even right after Play, unlike Unity's Animation, which reports
        /// true while a clip runs.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public bool Play() { return Play(""); }
        public bool Play(string animation) { LastPlayed = animation; PlayCount++; return true; }
        public void Stop() { }
    }

    public sealed class Animator : Behaviour
    {
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public string LastCall { get; private set; }
        public void SetBool(string name, bool value) { Parameters[name] = value; LastCall = "SetBool " + name + " " + value; }
        public void SetInteger(string name, int value) { Parameters[name] = value; LastCall = "SetInteger " + name + " " + value; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public string LastCall { get; private set; }
        public void Play() { isPlaying = true; LastCall = "Play"; }
        public void Stop() { isPlaying = false; LastCall = "Stop"; }
    }

    public sealed class ParticleEmitter : Component
    {
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public string LastCall { get; private set; }
        public int EmitCount { get; private set; }
        public void Emit() { LastCall = "Emit"; EmitCount++; }
        public void Emit(int count) { LastCall = "Emit " + count; EmitCount++; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true; Unity projects through the
            // camera for camera-space canvases and returns false when the point cannot reach the
            // rectangle's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}
