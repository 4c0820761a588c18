// Stand-in for the Unity engine: the player loop. It keeps the scene's objects, runs their lifecycle
// messages, coroutines, Invoke and animator events frame by frame on simulated time, loads scenes, and
// reads the typed commands that stand in for the device (shared/ENGINE.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        class Invocation { public MonoBehaviour owner; public string method; public double at; }
        class Timer { public Component owner; public bool unscaled; public double at; public Action action; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly List<string> sounds = new List<string>();
        static long counter;
        static int deferDepth;
        static long deferStart;
        static int pendingScene = -1;
        static AsyncOperation pendingOperation;
        static double awaySeconds;
        static bool started;

        public static TextWriter Out = Console.Out;
        public static DateTime ClockStart = DateTime.Now;
        public static int ErrorCount;
        public static bool Quitted { get; private set; }
        public static DateTime Now { get { return ClockStart.AddSeconds(Time.unscaledTimeD + awaySeconds); } }
        internal static int ActiveScene { get; private set; }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : ""; }

        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); components.Clear(); coroutines.Clear(); invocations.Clear(); timers.Clear();
            destroyQueue.Clear(); scenes.Clear(); sounds.Clear(); Physics2D.Clear();
            counter = 0; deferDepth = 0; pendingScene = -1; pendingOperation = null; awaySeconds = 0; started = false;
            ActiveScene = 0; Quitted = false; ErrorCount = 0; ClockStart = DateTime.Now; Out = Console.Out;
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); EventSystem.current = null;
        }

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static GameObject Prefab(string name) { return new GameObject(name, true); }

        public static void Start()
        {
            started = true;
            LoadNow(0);
            Broadcast("OnApplicationPause", false, false);
        }

        // ---- objects and lifecycle ----
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            return components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToArray();
        }

        internal static void Register(GameObject go)
        {
            go.order = ++counter;
            objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
            foreach (Component c in go.components) components.Remove(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.IsTemplate) return;
            components.Add(c);
            if (c is Collider2D col) Physics2D.Add(col);
            if (Deferred(c.go) || !c.go.activeInHierarchy) return;
            Wake(c);
        }

        static bool Deferred(GameObject go) { return deferDepth > 0 && go.order > deferStart; }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake", null); }
            if (!c.destroyed && c.IsEnabled && !c.enabledCalled && c.go.activeInHierarchy) { c.enabledCalled = true; Call(c, "OnEnable", null); }
        }

        static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
        }

        static void Subtree(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children.ToArray()) Subtree(child, into);
        }

        internal static void Activated(GameObject go)
        {
            if (go.IsTemplate || !go.activeInHierarchy || Deferred(go)) return;
            List<GameObject> all = new List<GameObject>();
            Subtree(go.transform, all);
            foreach (GameObject g in all) if (g.activeInHierarchy) WakeObject(g);
        }

        internal static void Deactivating(GameObject go)
        {
            if (go.IsTemplate || !go.activeInHierarchy) return;
            List<GameObject> all = new List<GameObject>();
            Subtree(go.transform, all);
            foreach (GameObject g in all)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray()) Disable(c);
            }
        }

        static void Disable(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
            if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.IsTemplate || !b.awoken || !b.go.activeInHierarchy) return;
            if (b.enabled && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable", null); }
            else if (!b.enabled && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable", null); }
        }

        /// <summary>Runs the action with Awake/OnEnable of the objects it creates held back until it returns.</summary>
        internal static void Defer(Action action)
        {
            if (deferDepth++ == 0) deferStart = counter;
            long start = deferStart;
            try { action(); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            foreach (GameObject go in objects.ToArray())
                if (go.order > start && !go.destroyed && !go.IsTemplate && go.activeInHierarchy) WakeObject(go);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(go.transform, all);
                foreach (GameObject g in all) if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) Disable(c);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) Gone(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.go.activeInHierarchy) Disable(c);
                Gone(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Gone(Component c)
        {
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            components.Remove(c);
            if (c is Collider2D col) Physics2D.Remove(col);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); invocations.RemoveAll(i => i.owner == mb); }
        }

        // ---- messages ----
        static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
            }
            methods[key] = found;
            return found;
        }

        internal static bool Has(Component c, string name) { return Find(c.GetType(), name, false) != null; }

        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name, arg != null);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Report(c.GetType().Name + "." + name, e.InnerException); return null; }
        }

        internal static void Report(string where, Exception e)
        {
            ErrorCount++;
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        static void Broadcast(string name, object arg, bool needStarted)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || !c.awoken || (needStarted && !c.started) || !c.IsEnabled || !Has(c, name) || !c.go.activeInHierarchy) continue;
                Call(c, name, arg);
            }
        }

        // ---- coroutines, Invoke, timers ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.method = routine.GetType().Name.Split('>')[0].TrimStart('<');
            if (!owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waiting = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(co.owner.GetType().Name + " coroutine " + co.method, e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.step = Time.frameCount;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) { double until = Time.timeD + ws.seconds; co.waiting = () => Time.timeD >= until; }
                else if (y is WaitForSecondsRealtime wr) { double until = Time.unscaledTimeD + wr.seconds; co.waiting = () => Time.unscaledTimeD >= until; }
                else if (y is Coroutine other) co.waiting = () => other.done;
                else if (y is AsyncOperation op) co.waiting = () => op.isDone;
                // Every other yielded value, null included, leaves waiting empty and resumes the
                // coroutine in the next frame's coroutine pass after Update; Unity instead resumes
                // WaitForEndOfFrame at the end of the same frame and WaitForFixedUpdate after the
                // next FixedUpdate.
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) Finish(co);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.step == Time.frameCount) continue;
                if (co.waiting == null || co.waiting()) Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.timeD + time });
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.owner.destroyed) { invocations.Remove(i); continue; }
                if (Time.timeD < i.at) continue;
                invocations.Remove(i);
                // Call returns quietly when the owner has no method of that name, whereas Unity's
                // Invoke logs an error.
                Call(i.owner, i.method, null);
            }
        }

        internal static void After(Component owner, float delay, bool unscaled, Action action)
        {
            timers.Add(new Timer { owner = owner, unscaled = unscaled, at = (unscaled ? Time.unscaledTimeD : Time.timeD) + delay, action = action });
        }
        internal static void CancelTimers(Component owner) { timers.RemoveAll(t => t.owner == owner); }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if ((t.unscaled ? Time.unscaledTimeD : Time.timeD) < t.at) continue;
                timers.Remove(t);
                try { t.action(); } catch (Exception e) { Report(t.owner.name + " animation event", e); }
            }
        }

        // ---- the frame ----
        public static void Step()
        {
            if (!started) Start();
            Time.BeginFrame();
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || !c.awoken || c.started || !c.IsEnabled || !c.go.activeInHierarchy) continue;
                c.started = true;
                if (Call(c, "Start", null) is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-9)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate", null, true);
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update", null, true);
            RunCoroutines();
            RunInvocations();
            RunTimers();
            Broadcast("LateUpdate", null, true);
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            if (pendingOperation != null)
            {
                AsyncOperation op = pendingOperation;
                // Progress rises by a fixed 0.3 per frame, so the scene loads at the end of the
                // third frame, counting the one LoadSceneAsync was called in (0.3, 0.6, then 0.9),
                // whatever the scene holds; in Unity the time depends on the load, and this
                // AsyncOperation has no allowSceneActivation.
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f)
                {
                    pendingOperation = null;
                    LoadNow(op.scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingScene >= 0) { int index = pendingScene; pendingScene = -1; LoadNow(index); }
            // After a scene load, so a copy that destroys itself in its Awake (a second singleton) never gets Start.
            foreach (Object d in destroyQueue.ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d);
            }
            Input.EndFrame();
            if (Application.quitRequested && !Quitted) Quit();
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < frames && !Quitted; i++) Step();
        }

        // ---- scenes ----
        internal static void LoadScene(int index) { pendingScene = index; }
        internal static AsyncOperation LoadSceneAsync(int index)
        {
            pendingOperation = new AsyncOperation { scene = index };
            return pendingOperation;
        }

        static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
            ActiveScene = index;
            Defer(scenes[index].Value);
        }

        // ---- the device ----
        public static void Run(TextReader input)
        {
            if (!started) Start();
            string line;
            while (!Quitted && (line = input.ReadLine()) != null) Execute(line);
            if (!Quitted) Quit();
        }

        public static bool Execute(string line)
        {
            if (!started) Start();
            string[] p = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return !Quitted;
            Func<int, float> num = i => float.Parse(p[i], CultureInfo.InvariantCulture);
            switch (p[0])
            {
                case "wait": Wait(num(1)); break;
                case "click": Click(string.Join(" ", p.Skip(1))); break;
                case "touch": Touch(num(1), num(2), p.Length > 3 ? num(3) : 0f); break;
                case "key": Key(p[1]); break;
                case "tilt": Tilt(num(1)); break;
                case "away": Away(num(1)); break;
                case "show": Out.Write(Show()); break;
                case "quit": Quit(); break;
                default: Out.WriteLine("unknown command: " + p[0]); break;
            }
            Out.Flush();
            return !Quitted;
        }

        public static void Click(string name)
        {
            // "NAME#N" presses the N-th such button in creation order, for buttons that share a name (cards made from one prefab).
            int hash = name.LastIndexOf('#'), nth = 1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash); else nth = 1;
            GameObject go = SceneObjects().Where(g => g.name == name && g.activeInHierarchy && g.GetComponent<Button>() != null).Skip(nth - 1).FirstOrDefault();
            if (go == null) { Out.WriteLine("no button " + name); Step(); return; }
            Button button = go.GetComponent<Button>();
            // No raycast is made, so the button takes the click even when another UI element
            // covers it, which a real tap in Unity would hit instead.
            if (button.isActiveAndEnabled && button.interactable && EventSystem.current != null && EventSystem.current.isActiveAndEnabled)
            {
                try { button.onClick.Invoke(); } catch (Exception e) { Report("click " + name, e); }
            }
            Step();
        }

        public static void Touch(float x, float y, float seconds = 0f)
        {
            Input.Press(new Vector3(x, y, 0f));
            Step();
            Input.Hold();
            Wait(seconds);
            Input.Release();
            Step();
        }

        public static void Key(string name)
        {
            Input.PressKey(name);
            Step();
        }

        public static void Tilt(float x) { Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z); }

        public static void Away(float seconds)
        {
            // Both pause messages go out at once with no frame between them, and no
            // OnApplicationFocus is sent as Unity would send; the away seconds move only
            // Engine.Now, not Time.
            Broadcast("OnApplicationPause", true, false);
            awaySeconds += seconds;
            Broadcast("OnApplicationPause", false, false);
        }

        public static void Quit()
        {
            if (Quitted) return;
            Broadcast("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            // Quit sends OnApplicationQuit and saves the prefs but gives no object OnDisable or
            // OnDestroy, both of which Unity sends as the application closes.
            Quitted = true;
        }

        internal static void Played(string sound) { sounds.Add(sound); }

        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Text t in go.GetComponents<Text>())
                    if (t.enabled) sb.Append(go.name).Append(": ").Append((t.text ?? "").Replace("\n", "\\n")).Append('\n');
            }
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (AudioSource a in go.GetComponents<AudioSource>())
                    if (a.isPlaying && a.clip != null)
                        sb.Append("music: ").Append(a.clip.name).Append(" volume ").Append(a.volume.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
            }
            List<string> runs = new List<string>();
            for (int i = 0, n; i < sounds.Count; i += n)
            {
                for (n = 1; i + n < sounds.Count && sounds[i + n] == sounds[i]; n++) { }
                runs.Add(n > 1 ? sounds[i] + " x" + n : sounds[i]);
            }
            sb.Append("sounds: ").Append(string.Join(", ", runs)).Append('\n');
            sounds.Clear();
            return sb.ToString();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
