// Stand-in for the Unity engine: look and sound as plain data (sprites, materials, renderers, particles,
// audio) and the Animator, whose clips' events the host gives with AddEvent/AddSwitch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { public Bounds bounds; }
    public class Material : Object { }

    public class Renderer : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Material material;
        public int sortingOrder;
        /// <summary>
        /// Rotation is ignored here: the box is Size times lossyScale, centred on the position.
        /// Unity's bounds enclose the rotated mesh or sprite in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Size)); } }
        internal virtual Vector3 Size { get { return Vector3.one; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        internal override Vector3 Size { get { return sprite != null && sprite.bounds.size != Vector3.zero ? sprite.bounds.size : Vector3.one; } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public bool useWorldSpace = true;
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class ParticleSystem : Component
    {
        float shapeRadius = 1f;
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        /// <summary>
        /// This stays true until Stop, even after a non-looping clip would have ended. In Unity it
        /// turns false when the clip finishes.
        /// </summary>
        public bool isPlaying { get { return playing && isActiveAndEnabled; } }
        public void Play() { playing = true; if (clip != null) Engine.Played(clip.name); }
        /// <summary>
        /// This plays at once and ignores the delay, which Unity waits out before starting.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>
        /// volumeScale is ignored here.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Engine.Played(c.name); }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        /// <summary>What a clip would do: on entering (when null) or on a trigger or bool, after a delay, call a method or switch a component.</summary>
        [Serializable]
        class ClipEvent { public string when; public float delay; public string method; public Behaviour target; public bool on; }

        readonly List<ClipEvent> events = new List<ClipEvent>();
        [NonSerialized] readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public AnimatorUpdateMode updateMode;

        public void AddEvent(string when, float delay, string method) { events.Add(new ClipEvent { when = when, delay = delay, method = method }); }
        public void AddSwitch(string when, float delay, Behaviour target, bool on) { events.Add(new ClipEvent { when = when, delay = delay, target = target, on = on }); }

        void Fire(string when)
        {
            if (!isActiveAndEnabled) return;
            foreach (ClipEvent e in events.ToArray())
            {
                if (e.when != when) continue;
                ClipEvent ev = e;
                Engine.After(this, ev.delay, updateMode == AnimatorUpdateMode.UnscaledTime, () =>
                {
                    if (ev.target != null) ev.target.enabled = ev.on;
                    else gameObject.SendMessage(ev.method);
                });
            }
        }

        void OnEnable() { parameters.Clear(); Fire(null); }
        void OnDisable() { Engine.CancelTimers(this); }

        public void SetTrigger(string name) { parameters[name] = true; Fire(name); }
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was) Fire(name);
        }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out bool v) && v; }
    }
}
