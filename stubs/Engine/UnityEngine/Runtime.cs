// Stand-in for the Unity player loop: object registry, lifecycle messages, coroutines, frames on a
// simulated 60 Hz clock, end-of-frame destroys, scene loading and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class LoadedScene
    {
        public readonly string Name; public readonly int BuildIndex;
        public LoadedScene(string name, int index) { Name = name; BuildIndex = index; }
    }

    public static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(int index, AsyncOperation op)> pendingLoads = new List<(int, AsyncOperation)>();
        internal static readonly LoadedScene DontDestroy = new LoadedScene("DontDestroyOnLoad", -1);
        internal static LoadedScene ActiveScene;
        internal static List<(string Name, Action Build)> Scenes = new List<(string, Action)>();
        static int suppress;
        /// <summary>Called once a frame after coroutines (LeanTween's tweens).</summary>
        public static event Action FrameHooks;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Forgets every object, coroutine and scene; the next run starts clean.</summary>
        public static void Reset(IEnumerable<(string Name, Action Build)> scenes)
        {
            foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); pendingLoads.Clear();
            Scenes = scenes.ToList(); ActiveScene = null; suppress = 0; QuitRequested = false;
            FrameHooks = null; Time.frameCount = 0; Random.Reseed(); Input.Reset(); SceneManager.ResetEvents();
        }

        /// <summary>A GameObject outside every scene: it gets no lifecycle calls.</summary>
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            g.scene = null;
            return g;
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            g.scene = ActiveScene;
        }

        static LoadedScene SceneOf(GameObject g) => g.transform.root.gameObject.scene;
        static bool Live(GameObject g) => suppress == 0 && !g.destroyed && SceneOf(g) != null;

        internal static IEnumerable<GameObject> Roots() =>
            objects.Where(g => g.transform.parent == null && g.scene == ActiveScene && ActiveScene != null)
                .Concat(objects.Where(g => g.transform.parent == null && g.scene == DontDestroy)).ToList();

        /// <summary>Every object in the loaded scenes, active or not, in hierarchy order.</summary>
        public static IEnumerable<GameObject> LiveObjects() => Roots().SelectMany(r => r.transform.Walk(true)).Select(t => t.gameObject);

        internal static IEnumerable<Object> FindObjects(Type type) =>
            Roots().SelectMany(r => r.transform.Walk(false)).SelectMany(t => t.gameObject.components)
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed);

        internal static void MoveRootLast(GameObject g) { objects.Remove(g); objects.Add(g); }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messageCache[(type, name)] = m;
        }

        internal static object Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return null;
            var m = Message(c.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        public static void LogException(Exception e) => Console.Error.WriteLine($"Exception: {e}");

        static void WakeComponent(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); if (c is AudioSource a && a.playOnAwake) a.Play(); }
            if (c is Behaviour b && b.enabled && !b.enabledState && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                b.enabledState = true;
                Send(c, "OnEnable");
            }
        }

        static void Wake(GameObject g)
        {
            foreach (var t in g.transform.Walk(false).ToList())
                foreach (var c in t.gameObject.components.ToList())
                    if (!c.destroyed && t.gameObject.activeInHierarchy) WakeComponent(c);
        }

        static void Sleep(GameObject g)
        {
            foreach (var t in g.transform.Walk(true).ToList())
                foreach (var c in t.gameObject.components.ToList())
                {
                    if (c is Behaviour b && b.enabledState) { b.enabledState = false; Send(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                }
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active == value) return;
            bool was = g.activeInHierarchy;
            g.active = value;
            bool now = g.activeInHierarchy;
            if (!Live(g)) return;
            if (!was && now) Wake(g);
            else if (was && !now) Sleep(g);
        }

        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            if (!Live(g)) return;
            bool now = g.activeInHierarchy;
            if (now) Wake(g);
            else if (wasActive) Sleep(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !Live(b.gameObject) || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enabledState) { b.enabledState = true; Send(b, "OnEnable"); }
            else if (!b.enabled && b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && g.GetComponent(r.m_Type0) == null) AddComponent(g, r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) EnsureRect(g);
                return g.transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = g;
            Serializer.ApplyDefaults(c);
            g.components.Add(c);
            if (Live(g) && g.activeInHierarchy) WakeComponent(c);
            return c;
        }

        static void EnsureRect(GameObject g)
        {
            var old = g.transform;
            if (old is RectTransform) return;
            var r = new RectTransform { gameObject = g, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            r.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = r;
            foreach (var ch in old.children) { ch.parentField = r; r.children.Add(ch); }
            g.components[g.components.IndexOf(old)] = r;
            g.transform = r;
        }

        // ---- destroy ----
        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            // Objects that are neither a GameObject nor a Component, such as a ScriptableObject,
            // are marked destroyed at once in the last branch here; Unity delays every Destroy
            // until after the current Update loop.
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.Walk(true)) { t.gameObject.pendingDestroy = true; t.gameObject.components.ForEach(c => c.pendingDestroy = true); }
                destroyQueue.Add(g);
            }
            else if (obj is Component c) { c.pendingDestroy = true; destroyQueue.Add(c); }
            else obj.destroyed = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                bool live = Live(g);
                var all = g.transform.Walk(true).ToList();
                if (live)
                    foreach (var t in all)
                        foreach (var c in t.gameObject.components.ToList())
                        {
                            if (c is Behaviour b && b.enabledState) { b.enabledState = false; Send(c, "OnDisable"); }
                            if (c.awoken) Send(c, "OnDestroy");
                        }
                foreach (var t in all)
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(c => c.destroyed = true);
                    objects.Remove(t.gameObject);
                }
                if (g.transform.parentField != null) g.transform.parentField.children.Remove(g.transform);
                coroutines.RemoveAll(c => c.owner.destroyed);
            }
            else if (obj is Component c)
            {
                if (c.gameObject != null && Live(c.gameObject))
                {
                    if (c is Behaviour b && b.enabledState) { b.enabledState = false; Send(c, "OnDisable"); }
                    if (c.awoken) Send(c, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
                coroutines.RemoveAll(co => co.owner == (object)c);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            g.transform.root.gameObject.scene = DontDestroy;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) { c.stopped = true; coroutines.Remove(c); } }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(c);
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; }
                if (!more || c.stopped) { c.done = true; coroutines.Remove(c); return; }
                object y = c.routine.Current;
                c.wait = null; c.resumeAt = -1; c.resumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
                    case Coroutine co:
                        if (co.done || co.stopped) continue;
                        c.wait = () => co.done; return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        c.wait = () => !cy.keepWaiting; return;
                    case IEnumerator e:
                        var child = StartCoroutine(c.owner, e);
                        if (child == null || child.done) continue;
                        c.wait = () => child.done; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.wait = () => op.isDone; return;
                    // Any other yielded value resumes on the next frame as null does; Unity
                    // resumes WaitForEndOfFrame after rendering and WaitForFixedUpdate after the
                    // physics step, which this switch does not tell apart.
                    default: return;
                }
            }
        }

        static void CoroutinePhase()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.stopped) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { StopCoroutine(c); continue; }
                bool ready = c.wait != null ? c.wait() : c.resumeAt >= 0 ? Time.time >= c.resumeAt - 1e-4f : Time.frameCount >= c.resumeFrame;
                if (ready) Step(c);
            }
        }

        // ---- frames ----
        static List<MonoBehaviour> Behaviours() =>
            Roots().SelectMany(r => r.transform.Walk(false)).SelectMany(t => t.gameObject.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.pendingDestroy && !b.destroyed).ToList();

        /// <summary>Runs one frame: Start, Update, coroutines, tweens, post-render, destroys, scene loads.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Input.NextFrame();
            foreach (var b in Behaviours())
                if (!b.started && !b.pendingDestroy && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            // Only Start and Update are sent each frame; Unity's player loop also sends
            // FixedUpdate and LateUpdate, which scripts here never receive.
            foreach (var b in Behaviours())
                if (b.started && !b.pendingDestroy && b.isActiveAndEnabled) Send(b, "Update");
            CoroutinePhase();
            try { FrameHooks?.Invoke(); } catch (Exception e) { LogException(e); }
            foreach (var cam in FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList())
                foreach (var mb in cam.gameObject.components.OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList())
                    Send(mb, "OnPostRender");
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            queue.ForEach(DestroyNow);
            LoadPhase();
        }

        // ---- scenes ----
        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (index < 0 || index >= Scenes.Count) throw new ArgumentException($"Scene {index} is not in the build");
            pendingLoads.Add((index, op));
        }

        static void LoadPhase()
        {
            while (pendingLoads.Count > 0 && (pendingLoads[0].op == null || pendingLoads[0].op.allowSceneActivation))
            {
                var (index, op) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(index);
                op?.Finish();
            }
        }

        /// <summary>Replaces the loaded scene: every object not kept with DontDestroyOnLoad goes.</summary>
        public static void LoadNow(int index)
        {
            foreach (var g in objects.Where(g => g.transform.parent == null && g.scene != DontDestroy && g.scene != null).ToList()) DestroyNow(g);
            ActiveScene = new LoadedScene(Scenes[index].Name, index);
            suppress++;
            try { Scenes[index].Build(); } finally { suppress--; }
            foreach (var r in Roots().Where(r => r.scene == ActiveScene).ToList()) if (r.active) Wake(r);
            SceneManager.RaiseLoaded(new Scene(ActiveScene));
        }

        // ---- instantiate ----
        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? at) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new NotSupportedException("Instantiate of " + original);
            var map = new Dictionary<object, object>();
            GameObject copy;
            suppress++;
            try
            {
                copy = CloneTree(src, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, (Component)pair.Value, map);
            }
            finally { suppress--; }
            copy.name = src.name + "(Clone)";
            copy.scene = ActiveScene;
            if (parent != null) copy.transform.SetParent(parent, at == null && worldPositionStays);
            if (at != null) { copy.transform.position = at.Value.pos; copy.transform.rotation = at.Value.rot; }
            if (Live(copy) && copy.activeInHierarchy) Wake(copy);
            return original is GameObject ? (T)(object)copy : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.active = src.active;
            map[src] = g;
            if (src.transform is RectTransform sr)
            {
                EnsureRect(g);
                var r = (RectTransform)g.transform;
                r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta;
            }
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            map[src.transform] = g.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentField = g.transform;
                g.transform.children.Add(cg.transform);
                objects.Remove(cg); objects.Add(cg);
            }
            return g;
        }
    }
}
