// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, MonoBehaviour) and its frame loop. Not Unity's code: a plain replacement, written
// from what the game's scripts call, so that they run outside the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string name_;
        internal bool destroyed;
        public virtual string name { get { return name_; } set { name_ = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Instantiate(original, parent);
            Transform tr = copy is GameObject go ? go.transform : ((Component)(Object)copy).transform;
            tr.position = position;
            // Sets the local rotation, so under a parent this is not the world rotation that
            // Unity's rotation argument gives.
            tr.localRotation = rotation;
            return copy;
        }

        // Clones the whole hierarchy with its components; references inside it point at the clones.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.Clone(map);
            copy.name = source.name + "(Clone)";
            foreach (Object clone in map.Values)
            {
                // Every field is copied and remapped, private and non-serialized ones included;
                // Unity copies only serialized fields.
                for (Type t = clone.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(clone) is Object o && map.TryGetValue(o, out Object mapped))
                            f.SetValue(clone, mapped);
            }
            copy.transform.SetParent(parent, false);
            copy.Enter();
            return (T)map[original];
        }

        /// <summary>
        /// Does nothing, so Engine.UnloadScene destroys this object as well, where Unity would keep
        /// it across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, inScene;
        public Transform transform;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject") : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene) Enter();
        }

        private GameObject() { }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get { return activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf_ = value;
            // Only Awake can follow. OnEnable and OnDisable are never sent, and turning an object
            // off sends nothing, unlike Unity.
            if (inScene) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (inScene) Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            var list = new List<T>();
            GetComponentsInChildren(false, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(includeInactive, result);
        }

        void Collect<T>(bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) result.Add(t);
            foreach (Transform child in transform.children) child.gameObject.Collect(includeInactive, result);
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's Find also takes a slash-separated path.
            foreach (GameObject go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var copy = new GameObject { name = name, tag = tag, layer = layer, activeSelf_ = activeSelf_ };
            map[this] = copy;
            foreach (Component c in components)
            {
                var cc = (Component)c.MemberwiseClone_();
                cc.gameObject = copy;
                cc.OnCloned();
                copy.components.Add(cc);
                map[c] = cc;
                if (cc is Transform t) copy.transform = t;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Puts this hierarchy into the running scene, then wakes what is active.
        internal void Enter(bool wake = true)
        {
            inScene = true;
            Engine.objects.Add(this);
            foreach (Transform child in transform.children) child.gameObject.Enter(false);
            if (wake) Engine.Awaken(this);
        }

        internal void Leave()
        {
            destroyed = true;
            Engine.objects.Remove(this);
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.Leave();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal virtual void OnCloned() { }
        internal object MemberwiseClone_() { return MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal override void OnCloned() { awoken = started = false; }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parent_;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // The parent's rotation and scale play no part, unlike Unity: the world position is
            // the parent's world position plus localPosition.
            get { return parent_ == null ? localPosition : parent_.position + localPosition; }
            set { localPosition = parent_ == null ? value : value - parent_.position; }
        }

        public Transform parent { get { return parent_; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // Only rotations about z exist in this 2D stand-in.
        public Vector3 right
        {
            get { float a = 2 * MathF.Atan2(localRotation.z, localRotation.w); return new Vector3(MathF.Cos(a), MathF.Sin(a), 0); }
            set { float a = MathF.Atan2(value.y, value.x) / 2; localRotation = new Quaternion(0, 0, MathF.Sin(a), MathF.Cos(a)); }
        }

        internal override void OnCloned() { children = new List<Transform>(); parent_ = null; }
    }

    /// <summary>The frame loop: the host calls Frame once a frame with the real seconds passed.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();

        public static void Frame(float realSeconds)
        {
            Time.unscaledDeltaTime = realSeconds;
            Time.deltaTime = realSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            // Physics runs here once a frame over the whole deltaTime, and no FixedUpdate message
            // is ever sent, unlike Unity's fixed timestep.
            Physics2D.Simulate(Time.deltaTime);
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
            foreach (MonoBehaviour mb in behaviours)
                if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours) if (Runs(mb)) Call(mb, "Update");
            foreach (MonoBehaviour mb in behaviours) if (Runs(mb)) Call(mb, "LateUpdate");
        }

        /// <summary>Destroys every object of the scene, for a fresh start.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray()) go.Leave();
            objects.Clear();
            Input.SetMouse(Vector3.zero, false);
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        // Sends a message to every script on the object that has the method, private ones included.
        internal static void Send(GameObject go, string method, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Call(mb, method, arg);
        }

        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        static void Call(MonoBehaviour mb, string method, params object[] args)
        {
            Type[] types = Array.ConvertAll(args, a => a.GetType());
            string key = mb.GetType() + "." + method + string.Join<Type>(",", types);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
            if (m == null) return;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }
}
