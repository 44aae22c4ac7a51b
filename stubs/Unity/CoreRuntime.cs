// Stand-in for UnityEngine's engine side: life-cycle messages, active state, Destroy, coroutines and Instantiate's copy
// (like Unity's: serialized fields copied deep, references into the copied hierarchy remapped). Not Unity's code.

namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_frame;
        internal double m_until = -1;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Handed back already done (the stand-in's web requests finish before they return).
    public class AsyncOperation : YieldInstruction { }

    internal static class CoreRuntime
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_assets = new List<ScriptableObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> s_pending = new List<(Object, double)>();

        // ---- messages: a parameterless method of that name, found by reflection on each type (cached) ----
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        // Runs one message; an exception is logged and the loop goes on, as in Unity. A message that returns an IEnumerator runs as a coroutine.
        static void Call(Object target, string message)
        {
            Type type = target.GetType();
            if (!s_messages.TryGetValue((type, message), out MethodInfo mi))
            {
                // Private ones too, so each class of the chain below MonoBehaviour/ScriptableObject is asked in turn.
                for (Type t = type; mi == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_messages[(type, message)] = mi;
            }
            if (mi == null) return;
            try
            {
                object r = mi.Invoke(target, null);
                // Any message that returns an IEnumerator is run as a coroutine here, whatever its
                // name; Unity accepts a coroutine only for some messages, Start among them.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AssetAwake(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ---- active state ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.si_awoken)
            {
                mb.si_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.si_enabled && Object.Alive(mb) && mb.si_go.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.si_onEnabled) return;
            mb.si_onEnabled = true;
            Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.si_onEnabled) return;
            mb.si_onEnabled = false;
            Call(mb, "OnDisable");
        }

        // go's activeInHierarchy just turned to 'now': wake/enable or disable it and its active descendants.
        internal static void ActiveChanged(GameObject go, bool now)
        {
            foreach (Component c in go.si_components.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.si_destroyed) continue;
                if (now)
                {
                    if (!go.activeInHierarchy) return; // an Awake turned it off again
                    Wake(mb);
                }
                else
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (Transform t in go.si_transform.si_children.ToArray())
                if (t.si_go.si_active && !t.si_go.si_destroyed && t.si_go.activeInHierarchy == now) ActiveChanged(t.si_go, now);
        }

        // ---- finding ----
        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in s_all.ToArray())
            {
                if (go.si_destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.si_components.ToArray())
                    if (c is T t && !c.si_destroyed) yield return t;
            }
        }

        // ---- destroying ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj.si_destroyed) return;
            s_pending.Add((obj, StandInLoop.s_time + Math.Max(0f, t)));
        }

        // Destroys due now; one may ask for more (from OnDestroy), so it goes round again.
        internal static void RunPendingDestroys()
        {
            for (int guard = 0; guard < 100 && s_pending.Count > 0; guard++)
            {
                var due = s_pending.Where(p => p.at <= StandInLoop.s_time + 1e-6).ToList();
                if (due.Count == 0) return;
                s_pending.RemoveAll(due.Contains);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.si_destroyed || obj.si_dying) return;
            obj.si_dying = true;
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> tree = go.Tree(true).ToList();
                    foreach (GameObject g in tree) g.si_dying = true;
                    Gone(tree.SelectMany(g => g.si_components).ToList());
                    go.si_transform.si_parent?.si_children.Remove(go.si_transform);
                    foreach (GameObject g in tree)
                    {
                        g.si_destroyed = true;
                        s_all.Remove(g);
                    }
                    break;
                case Component c:
                    Gone(new List<Component> { c });
                    c.si_go.si_components.Remove(c);
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    s_assets.Remove(so);
                    goto default;
                default:
                    obj.si_destroyed = true;
                    break;
            }
        }

        // Components being destroyed: OnDisable for each behaviour, then OnDestroy for those that woke; then they are gone.
        static void Gone(List<Component> cs)
        {
            List<MonoBehaviour> mbs = cs.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in mbs) Disable(mb);
            foreach (MonoBehaviour mb in mbs)
                if (mb.si_awoken) Call(mb, "OnDestroy");
            foreach (Component c in cs) c.si_destroyed = true;
            foreach (MonoBehaviour mb in mbs)
            {
                mb.si_onEnabled = false;
                StopCoroutines(mb);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!Object.Alive(mb) || !mb.si_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = mb };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_coroutines)
                if (co.m_owner == (object)mb) co.m_done = true;
        }

        // Runs the coroutine until its next wait: null (next frame), WaitForSeconds (game time),
        // AsyncOperation (done: the next coroutine step) or a nested IEnumerator (run in place).
        static void Advance(Coroutine co)
        {
            co.m_until = -1;
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_done = true;
                    return;
                }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) co.m_done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.m_until = StandInLoop.s_time + w.m_Seconds; return;
                    case AsyncOperation: co.m_frame = Time.frameCount; return;
                    case IEnumerator e: co.m_stack.Push(e); continue;
                    // A yielded Coroutine lands here and only waits one frame; in Unity, yielding
                    // a Coroutine waits until that coroutine has finished.
                    default: co.m_frame = Time.frameCount + 1; return;
                }
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (!Object.Alive(co.m_owner) || !co.m_owner.si_go.activeInHierarchy) { co.m_done = true; continue; }
                bool ready = co.m_until >= 0 ? StandInLoop.s_time >= co.m_until - 1e-5 : Time.frameCount >= co.m_frame;
                if (ready) Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- the frame's message phases ----
        // Start for behaviours that are enabled and have not started, then the message (if any) for every started one.
        internal static void RunPhase(string message)
        {
            MonoBehaviour[] all = s_behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.si_onEnabled && !mb.si_started && !mb.si_destroyed)
                {
                    mb.si_started = true;
                    Call(mb, "Start");
                }
            }
            if (message == null) return;
            foreach (MonoBehaviour mb in all)
                if (mb.si_onEnabled && mb.si_started && !mb.si_destroyed) Call(mb, message);
        }

        internal static void Compact() => s_behaviours.RemoveAll(b => b.si_destroyed);

        internal static void ResetAll()
        {
            foreach (GameObject go in s_all.ToArray())
                if (!go.si_destroyed && go.si_transform.si_parent is null) DestroyNow(go);
            foreach (ScriptableObject so in s_assets.ToArray()) DestroyNow(so);
            s_all.Clear();
            s_behaviours.Clear();
            s_assets.Clear();
            s_coroutines.Clear();
            s_pending.Clear();
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is not null && parent.si_destroyed) parent = null;
            GameObject src = original as GameObject ?? (original as Component)?.si_go;
            if (src is null)
            {
                // Not part of a scene (a ScriptableObject, clip, sprite...): a copy of its own.
                Copier cp = new Copier(new Dictionary<Object, Object>());
                Object copy = (Object)Copier.Fresh(original.GetType());
                copy.name = original.name + "(Clone)";
                cp.Fields(original, copy);
                if (copy is ScriptableObject so) AssetAwake(so);
                return copy;
            }

            // 1. A new object for each GameObject and component of the hierarchy, so that every reference can be remapped.
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> tree = src.Tree(true).ToList();
            foreach (GameObject g in tree)
            {
                map[g] = new GameObject();
                foreach (Component c in g.si_components) map[c] = (Component)Copier.Fresh(c.GetType());
            }

            // 2. Fill them in.
            Copier copier = new Copier(map);
            foreach (GameObject g in tree)
            {
                GameObject n = (GameObject)map[g];
                n.name = g == src ? g.name + "(Clone)" : g.name;
                n.layer = g.layer;
                n.si_active = g.si_active;
                foreach (Component c in g.si_components)
                {
                    Component k = (Component)map[c];
                    n.Attach(k);
                    if (c is Behaviour b) ((Behaviour)k).si_enabled = b.si_enabled;
                    if (c is Transform t)
                    {
                        Transform u = (Transform)k;
                        u.si_pos = t.si_pos;
                        u.si_rot = t.si_rot;
                        u.si_scale = t.si_scale;
                        if (g != src) u.si_parent = (Transform)map[t.si_parent];
                        foreach (Transform ch in t.si_children) u.si_children.Add((Transform)map[ch]);
                    }
                    copier.Fields(c, k);
                }
            }

            // 3. Place the root, register everything, then wake what is active.
            GameObject root = (GameObject)map[src];
            Transform rt = root.si_transform, st = src.si_transform;
            // With a parent, pos and rot are not used: the copy keeps the source's local pose, or
            // its world pose if worldStays. Unity's Instantiate(original, position, rotation,
            // parent) puts the copy at the given world position and rotation.
            if (parent is not null)
            {
                rt.si_parent = parent;
                parent.si_children.Add(rt);
                if (worldStays)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            else if (pos.HasValue)
            {
                rt.si_pos = pos.Value;
                rt.si_rot = rot.Value.normalized;
            }
            else
            {
                rt.si_pos = st.position;
                rt.si_rot = st.rotation;
            }
            foreach (GameObject g in tree) s_all.Add((GameObject)map[g]);
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return map[original];
        }

        // Copies fields the way Unity's serializer would: public or [SerializeField] fields of serializable types,
        // deep (arrays, List<T>, [Serializable] classes; structs as they are); references to objects of the copied hierarchy point at the copies.
        // Stand-in types (this assembly) copy all their fields. Other fields keep the values a new instance starts with.
        internal sealed class Copier
        {
            static readonly Assembly Stubs = typeof(Object).Assembly;
            readonly Dictionary<Object, Object> m_map;
            readonly Dictionary<object, object> m_done = new Dictionary<object, object>(new RefEq());

            public Copier(Dictionary<Object, Object> map) { m_map = map; }

            sealed class RefEq : IEqualityComparer<object>
            {
                public new bool Equals(object a, object b) => ReferenceEquals(a, b);
                public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
            }

            static bool Core(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject);

            public static object Fresh(Type t)
            {
                try { return Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
            }

            static bool IsDelegate(Type t) => typeof(Delegate).IsAssignableFrom(t);

            static bool Serialized(FieldInfo f)
            {
                if (f.IsLiteral || f.IsNotSerialized || IsDelegate(f.FieldType)) return false;
                if (f.DeclaringType.Assembly == Stubs) return true;
                if (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
                return CanSerialize(f.FieldType);
            }

            static bool CanSerialize(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
                if (IsDelegate(t) || t.IsInterface || t.IsAbstract) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && CanSerialize(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
                if (t.Assembly == Stubs) return true;
                return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
            }

            // The fields of 'to's type and its bases, up to Unity's own classes (or object).
            public void Fields(object from, object to)
            {
                for (Type t = to.GetType(); !Core(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from)));
            }

            object Copy(object v)
            {
                // A null field stays null in the copy; Unity's serializer gives a null field of a
                // [Serializable] class type a new default instance.
                if (v is null) return null;
                if (v is Object o) return m_map.TryGetValue(o, out Object c) ? c : o;
                Type t = v.GetType();
                if (t.IsValueType || v is string) return v;
                // An array, list or class object reached twice gets one shared copy, which also
                // ends cycles; Unity's serializer, without [SerializeReference], gives each field
                // its own copy.
                if (m_done.TryGetValue(v, out object prev)) return prev;
                if (v is Array a)
                {
                    Type et = t.GetElementType();
                    if (et.IsPrimitive) return m_done[v] = a.Clone();
                    Array b = Array.CreateInstance(et, a.Length);
                    m_done[v] = b;
                    for (int i = 0; i < b.Length; i++) b.SetValue(Copy(a.GetValue(i)), i);
                    return b;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList n = (IList)Activator.CreateInstance(t);
                    m_done[v] = n;
                    foreach (object e in (IList)v) n.Add(Copy(e));
                    return n;
                }
                if ((t.Namespace ?? "").StartsWith("System"))
                {
                    // Other collections (Dictionary, HashSet...) get a copy of their own, with the same comparer; other system objects are shared.
                    if (v is not IEnumerable) return v;
                    object cmp = t.GetProperty("Comparer")?.GetValue(v);
                    return m_done[v] = cmp != null ? Activator.CreateInstance(t, v, cmp) : Activator.CreateInstance(t, v);
                }
                if (t.Assembly != Stubs && !t.IsSerializable) return v;
                object copy = Fresh(t);
                m_done[v] = copy;
                Fields(v, copy);
                return copy;
            }
        }
    }
}
