// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Resources):
// plain members the mod calls, with Unity's life cycle (Awake/OnEnable/Start/.../OnDestroy) run by StandInLoop; not Unity's code.

namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class Object
    {
        static int s_nextId;
        internal readonly int si_id = Interlocked.Increment(ref s_nextId);
        internal bool si_destroyed, si_dying;
        string si_name;

        // A component shares its GameObject's name, as in Unity.
        public string name
        {
            get => this is Component c && c.si_go is not null ? c.si_go.si_name : si_name;
            set { if (this is Component c && c.si_go is not null) c.si_go.si_name = value; else si_name = value; }
        }

        public int GetInstanceID() => si_id;
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";
        public override int GetHashCode() => si_id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);

        internal static bool Alive(Object o) => o is not null && !o.si_destroyed;

        // Destroyed objects compare equal to null, like Unity's.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return !Alive(b);
            if (b is null) return !Alive(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static T Instantiate<T>(T original) where T : Object => (T)CoreRuntime.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)CoreRuntime.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)CoreRuntime.Clone(original, null, true, position, rotation);

        // Destroy happens at the end of the frame (or t seconds of game time later); DestroyImmediate at once.
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => CoreRuntime.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => CoreRuntime.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) { } // one scene only: nothing is unloaded

        public static T FindAnyObjectByType<T>() where T : Object => CoreRuntime.Find<T>(false).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => CoreRuntime.Find<T>(false).ToArray();
    }

    public enum FindObjectsSortMode { None }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { CoreRuntime.s_assets.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            CoreRuntime.AssetAwake(so);
            return so;
        }
    }

    public static class Resources
    {
        // Every live object of the type, inactive ones and assets (ScriptableObjects) included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
            => CoreRuntime.Find<T>(true).Concat(CoreRuntime.s_assets.OfType<T>().Where(Object.Alive)).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> si_components = new List<Component>();
        internal Transform si_transform;
        internal bool si_active = true;
        /// <summary>
        /// A plain field that takes any int, unlike Unity's layer property, which accepts only 0 to
        /// 31 and reports an error for other values.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // A RectTransform among them takes the plain Transform's place.
            Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Attach((Component)Activator.CreateInstance(tt, true));
            CoreRuntime.s_all.Add(this);
            foreach (Type t in components)
                if (t != tt) AddComponent(t);
        }

        internal GameObject() { } // a clone, built by CoreRuntime.Clone

        // Live, active GameObjects (for stand-in queries such as physics).
        public static IEnumerable<GameObject> StandInAll => CoreRuntime.s_all.Where(g => Alive(g) && g.activeInHierarchy).ToArray();

        public Transform transform => si_transform;
        public bool activeSelf => si_active;
        public bool activeInHierarchy => si_active && (si_transform?.si_parent is null || si_transform.si_parent.si_go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (si_active == value || si_destroyed) return;
            bool was = activeInHierarchy;
            si_active = value;
            if (was != activeInHierarchy) CoreRuntime.ActiveChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.si_go = this;
            if (c is Transform t) { si_transform = t; si_components.Insert(0, t); }
            else si_components.Add(c);
            if (c is MonoBehaviour mb) CoreRuntime.s_behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) CoreRuntime.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in si_components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(string type) => si_components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        public T[] GetComponents<T>() => si_components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.si_components).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.si_components).OfType<T>().ToArray();

        // Active objects only, from this one up.
        public T GetComponentInParent<T>()
        {
            for (Transform t = si_transform; t is not null; t = t.si_parent)
            {
                if (!t.si_go.activeInHierarchy) continue;
                foreach (Component c in t.si_go.si_components)
                    if (c is T r) return r;
            }
            return default;
        }

        // This object and its descendants, depth first; inactive branches left out unless asked for.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform c in si_transform.si_children.ToArray())
                if (includeInactive || c.si_go.si_active)
                    foreach (GameObject g in c.si_go.Tree(includeInactive)) yield return g;
        }
    }

    public class Component : Object
    {
        internal GameObject si_go;
        public GameObject gameObject => si_go;
        public Transform transform => si_go?.si_transform;

        public T GetComponent<T>() => si_go.GetComponent<T>();
        public T GetComponentInChildren<T>() => si_go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => si_go.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => si_go.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => si_go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => si_go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool si_enabled = true;

        public bool enabled
        {
            get => si_enabled;
            set
            {
                if (si_enabled == value) return;
                si_enabled = value;
                if (this is MonoBehaviour mb && mb.si_awoken && !si_destroyed && si_go.activeInHierarchy)
                {
                    if (value) CoreRuntime.Enable(mb);
                    else CoreRuntime.Disable(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool si_awoken, si_started, si_onEnabled; // si_onEnabled: OnEnable ran and OnDisable has not: the loop updates it

        public Coroutine StartCoroutine(IEnumerator routine) => CoreRuntime.StartCoroutine(this, routine);
        public void StopAllCoroutines() => CoreRuntime.StopCoroutines(this);
    }
}
