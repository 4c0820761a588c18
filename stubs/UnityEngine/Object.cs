// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
// Lifecycle messages are run by Engine (Engine.cs); Instantiate's copying is in Clone.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// SendMessageOptions is accepted by SendMessage but never read or passed on there, while in
    /// Unity RequireReceiver makes a message that no component takes an error.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// The short type name goes in the brackets here, as in "Player (GameObject)"; Unity's
        /// ToString uses the namespace-qualified type name.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Clone.Copy(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone.Copy(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone.Copy(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone.Copy(original, parent, position, rotation); }

        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component, or an object under a parent, marks its whole root as kept here; Unity
            // accepts only root objects for DontDestroyOnLoad and warns on others.
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool template;
        internal bool keep;
        internal long order;
        Transform trans;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] types) : this(name, false)
        {
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects not built as UI.
            trans = new RectTransform();
            trans.gameObject = this;
            components.Add(trans);
            if (!template) Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = trans; t != null; t = t.parent) if (!t.gameObject.active || t.gameObject.template) return false;
                return true;
            }
        }
        internal bool IsTemplate { get { return trans.root.gameObject.template; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (value) { active = true; Engine.Activated(this); }
            else { Engine.Deactivating(this); active = false; }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return trans;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return FirstInChildren<T>(trans); }
        static T FirstInChildren<T>(Transform t)
        {
            if (!t.gameObject.active) return default(T);
            T own = t.gameObject.GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in t.children)
            {
                T found = FirstInChildren<T>(child);
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// A tag that is not defined simply compares false here, where Unity reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enabledCalled;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal virtual bool IsEnabled { get { return true; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public bool CompareTag(string t) { return go.tag == t; }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
        internal override bool IsEnabled { get { return isEnabled; } }
        public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new instance is named after its type here; Unity leaves a new ScriptableObject's
        /// name empty.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { T so = (T)Activator.CreateInstance(typeof(T), true); so.name = typeof(T).Name; return so; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        internal Func<bool> waiting;
        internal int step;
    }
}
