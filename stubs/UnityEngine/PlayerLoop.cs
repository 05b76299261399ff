// Stand-in for the Unity player loop (Unity engine, not served by any registry): Engine is what the host and tests drive, frame by frame.
// It calls the MonoBehaviour messages by reflection in Unity's order, resumes coroutines, advances the simulated Time and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static int s_BuildingAsset;
        private static bool s_InEndOfFrame;

        /// <summary>Simulated length of one frame in unscaled seconds.</summary>
        public static float FrameTime { get; } = 1f / 60f;

        /// <summary>Application.Quit was called; the frame in which it was called has ended and everything was torn down.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Application.Quit was called (it takes effect at the end of the frame).</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>When true an exception thrown by a message or coroutine is rethrown to the caller of Step instead of only being logged (Unity logs it and goes on).</summary>
        public static bool RethrowExceptions { get; set; }

        /// <summary>The scene new GameObjects belong to (the scene loader sets it while it builds a scene).</summary>
        public static object CurrentScene { get; set; }

        /// <summary>Live GameObjects (not prefab templates), in creation order.</summary>
        public static IReadOnlyList<GameObject> LiveGameObjects => s_Objects;

        /// <summary>Live root GameObjects, in creation order.</summary>
        public static GameObject[] RootGameObjects => s_Objects.Where(g => g.transform.m_Parent == null).ToArray();

        internal static bool BuildingAsset => s_BuildingAsset > 0;

        /// <summary>Runs build with every GameObject it creates made a template (an asset outside the scene: no messages, not found by Find).</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            s_BuildingAsset++;
            try { return build(); }
            finally { s_BuildingAsset--; }
        }

        // ---------------- driving the loop ----------------

        /// <summary>Runs one frame: FixedUpdate (at the fixed step), Start, Update, coroutines, LateUpdate, end-of-frame coroutines, pending destroys.</summary>
        public static void Step()
        {
            if (HasQuit) return;
            Time.BeginFrame(FrameTime);
            Input.NewFrame();

            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                foreach (MonoBehaviour b in Snapshot()) if (b.m_Started && b.isActiveAndEnabled) SendMessage(b, "FixedUpdate");
                ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
                Time.EndFixed();
            }
            RunStarts();
            foreach (MonoBehaviour b in Snapshot()) if (b.m_Started && b.isActiveAndEnabled) SendMessage(b, "Update");
            ResumeCoroutines(Coroutine.WaitKind.None);
            foreach (MonoBehaviour b in Snapshot()) if (b.m_Started && b.isActiveAndEnabled) SendMessage(b, "LateUpdate");
            s_InEndOfFrame = true;
            try { ResumeCoroutines(Coroutine.WaitKind.EndOfFrame); }
            finally { s_InEndOfFrame = false; }
            RunPendingDestroys();
            if (QuitRequested) Teardown();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        /// <summary>Runs frames until that many unscaled seconds have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames have run; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Clears the world: destroys every live object (OnDisable, OnDestroy), stops coroutines, resets Time, Input, the quit flag and loaded resources.</summary>
        public static void Reset()
        {
            bool rethrow = RethrowExceptions;
            RethrowExceptions = false;
            try { DestroyAll(); }
            finally { RethrowExceptions = rethrow; }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_BuildingAsset = 0;
            CurrentScene = null;
            HasQuit = false;
            QuitRequested = false;
            Time.ResetClock();
            Input.ResetState();
            Resources.ClearCache();
        }

        internal static void RequestQuit() { QuitRequested = true; }

        private static void Teardown()
        {
            foreach (MonoBehaviour b in Snapshot()) if (b.isActiveAndEnabled) SendMessage(b, "OnApplicationQuit");
            DestroyAll();
            HasQuit = true;
        }

        private static void DestroyAll()
        {
            // OnDestroy may make new objects (lazy singletons); those go too, a few rounds at most.
            for (int round = 0; round < 3 && s_Objects.Count > 0; round++)
                foreach (GameObject go in RootGameObjects) DestroyNow(go);
        }

        /// <summary>Sends OnApplicationFocus(focused) to the active behaviours.</summary>
        public static void SetFocused(bool focused) { foreach (MonoBehaviour b in Snapshot()) if (b.isActiveAndEnabled) SendMessage(b, "OnApplicationFocus", focused); }

        private static MonoBehaviour[] Snapshot() => s_Behaviours.ToArray();

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Snapshot())
                {
                    if (b.m_Started || !b.m_Awoken || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    any = true;
                    object r = SendMessage(b, "Start");
                    if (r is IEnumerator e && b.isActiveAndEnabled) StartCoroutine(b, e);
                }
                if (!any) return;
            }
        }

        // ---------------- messages ----------------

        /// <summary>Calls the most derived method of that name (any access) with matching parameters, if the type defines one; returns its result.</summary>
        public static object SendMessage(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            if (RethrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethod &&
                    (mi.GetParameters().Length == 0 || (mi.GetParameters().Length == argCount && argCount == 1 && mi.GetParameters()[0].ParameterType == typeof(bool))));
                if (found != null) break;
            }
            s_Messages[(type, name)] = found;
            return found;
        }

        // ---------------- object life ----------------

        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go.m_IsAsset) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (c is Behaviour b && go.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour) SendMessage(b, "Awake");
            }
            SyncEnabled(b);
        }

        /// <summary>Calls OnEnable or OnDisable when the behaviour's "enabled and active in the hierarchy" state no longer matches the last message sent.</summary>
        internal static void SyncEnabled(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || go.m_IsAsset) return;
            bool want = b.enabled && !b.m_Destroyed && b.m_Awoken && go.activeInHierarchy;
            if (want && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                if (b is MonoBehaviour) SendMessage(b, "OnEnable");
            }
            else if (!want) Disable(b);
        }

        /// <summary>Sends OnDisable if OnEnable was the last message sent.</summary>
        private static void Disable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            if (b is MonoBehaviour) SendMessage(b, "OnDisable");
        }

        /// <summary>Stops the behaviour's coroutines and sends OnDestroy if it has woken.</summary>
        private static void SendDestroy(MonoBehaviour mb)
        {
            StopCoroutines(mb, null);
            if (mb.m_Awoken) SendMessage(mb, "OnDestroy");
        }

        /// <summary>After a SetActive or SetParent: wakes/enables or disables the subtree if its activeInHierarchy changed.</summary>
        internal static void HierarchyActivityChanged(GameObject go, bool before)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool after = go.activeInHierarchy;
            if (before == after) return;
            if (after) Activate(go);
            else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b && !b.m_Destroyed && go.activeInHierarchy) Wake(b);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                if (c is Behaviour b) SyncEnabled(b);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add((obj, Time.time + delay));
        }

        private static void RunPendingDestroys()
        {
            var due = s_PendingDestroy.Where(p => p.time <= Time.time).ToList();
            s_PendingDestroy.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due) if (!Object.IsNull(p.obj)) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    if (obj is ScriptableObject) { SendMessage(obj, "OnDisable"); SendMessage(obj, "OnDestroy"); }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform ch in go.transform.m_Children.ToArray()) Subtree(ch.gameObject, into);
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var nodes = new List<GameObject>();
            Subtree(go, nodes);
            foreach (GameObject n in nodes)
                foreach (Component c in n.m_Components.ToArray())
                    if (c is Behaviour b) Disable(b);
            foreach (GameObject n in nodes)
                foreach (Component c in n.m_Components.ToArray())
                    if (c is MonoBehaviour mb) SendDestroy(mb);
            foreach (GameObject n in nodes)
            {
                foreach (Component c in n.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
                }
                n.m_Destroyed = true;
                s_Objects.Remove(n);
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb)
            {
                SendDestroy(mb);
                s_Behaviours.Remove(mb);
            }
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---------------- coroutines ----------------

        /// <summary>Starts a coroutine that belongs to no behaviour (for stand-ins such as tweens); it runs until it ends or Reset.</summary>
        public static Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(null, routine);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!ReferenceEquals(co.m_Owner, owner)) continue;
                if (routine != null && !ReferenceEquals(co.m_Routine, routine)) continue;
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done) return;
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Report(e);
                    return;
                }
                if (co.m_Done) return; // stopped from inside its own step
                if (!more) { Finish(co); return; }

                object y = co.m_Routine.Current;
                co.m_WaitOn = null;
                switch (y)
                {
                    case WaitForSeconds ws:
                        co.m_Wait = Coroutine.WaitKind.ScaledTime;
                        co.m_ResumeTime = Time.time + ws.m_Seconds;
                        co.m_ResumeFrame = Time.frameCount + 1;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Coroutine.WaitKind.EndOfFrame;
                        co.m_ResumeFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = Coroutine.WaitKind.FixedUpdate;
                        return;
                    case Coroutine child:
                        if (child.m_Done) continue;
                        co.m_Wait = Coroutine.WaitKind.Coroutine;
                        co.m_WaitOn = child;
                        return;
                    case IEnumerator nested:
                        Coroutine sub = StartCoroutine(co.m_Owner, nested);
                        if (sub.m_Done) continue;
                        co.m_Wait = Coroutine.WaitKind.Coroutine;
                        co.m_WaitOn = sub;
                        return;
                    default: // null, 0, an AsyncOperation (done when returned), any other object: the next frame
                        co.m_Wait = Coroutine.WaitKind.NextFrame;
                        co.m_ResumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            foreach (Coroutine waiter in s_Coroutines.ToArray())
                if (waiter.m_Wait == Coroutine.WaitKind.Coroutine && ReferenceEquals(waiter.m_WaitOn, co) && !waiter.m_Done && Alive(waiter))
                    Advance(waiter);
        }

        private static bool Alive(Coroutine co)
        {
            if (ReferenceEquals(co.m_Owner, null)) return true;
            return !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject != null && co.m_Owner.m_GameObject.activeInHierarchy;
        }

        /// <summary>Resumes the coroutines whose wait is over. phase None = the update pass (next frame, scaled time).</summary>
        private static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!Alive(co)) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.WaitKind.NextFrame: ready = phase == Coroutine.WaitKind.None && Time.frameCount >= co.m_ResumeFrame; break;
                    case Coroutine.WaitKind.ScaledTime: ready = phase == Coroutine.WaitKind.None && Time.time >= co.m_ResumeTime && Time.frameCount >= co.m_ResumeFrame; break;
                    case Coroutine.WaitKind.EndOfFrame: ready = phase == Coroutine.WaitKind.EndOfFrame && Time.frameCount >= co.m_ResumeFrame; break;
                    case Coroutine.WaitKind.FixedUpdate: ready = phase == Coroutine.WaitKind.FixedUpdate; break;
                    case Coroutine.WaitKind.Coroutine: ready = co.m_WaitOn.m_Done; break;
                    default: ready = false; break;
                }
                if (ready) Advance(co);
            }
        }
    }
}
