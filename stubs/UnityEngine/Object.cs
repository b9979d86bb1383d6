// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject), not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int _ids;
        internal int _id = ++_ids;
        internal string _name = "";
        internal bool _dead;

        public string name
        {
            get => this is Component c && c._go is not null ? c._go._name : _name;
            set { if (this is Component c && c._go is not null) c._go._name = value; else _name = value; }
        }
        public int GetInstanceID() => _id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => o is Object u ? this == u : o is null && _dead;
        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b._dead;
            if (b is null) return a._dead;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o._dead;

        public static void Destroy(Object obj, float t = 0f) { if (obj is not null) Engine._destroyQueue.Add((obj, Time._time + t)); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?._go;
            // Whatever object is passed, the root of its hierarchy is moved to the don't-destroy
            // scene; Unity instead only accepts root GameObjects, or components on them, and only
            // warns for any other target.
            if (g) SceneManager.MoveToScene(g.transform.root._go, SceneManager.Ddol);
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, false, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, false, null, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Engine.Instantiate(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Instantiate(original, parent, false, position, rotation);
        internal Object Copy() { var o = (Object)MemberwiseClone(); o._id = ++_ids; o._name = _name + "(Clone)"; return o; }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var list = new List<T>();
            foreach (var s in SceneManager.AllScenes())
                foreach (var root in s.roots.ToArray())
                    if (!Engine.IsPrefabRoot(root)) Engine.Collect(root, includeInactive, list);
            return list.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _comps = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            Init(Array.IndexOf(components, typeof(RectTransform)) >= 0, SceneManager.Target);
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect, SceneData scene) { _name = name; Init(rect, scene); }
        void Init(bool rect, SceneData scene)
        {
            var t = rect ? new RectTransform() : new Transform();
            t._go = this;
            _comps.Add(t);
            _scene = scene;
            scene.roots.Add(this);
        }

        public Transform transform => (Transform)_comps[0];
        public GameObject gameObject => this;
        public Scene scene => new Scene(_scene);
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent._go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_activeSelf == value || _dead) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && transform is not RectTransform) Transform.MakeRect(this);
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            var c = Engine.Attach(this, type);
            Engine.Defaults(c);
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in _comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in _comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in _comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Engine.Collect(this, includeInactive, l); return l.ToArray(); }
        public T GetComponentInParent<T>(bool includeInactive = false) { var a = GetComponentsInParent<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = transform; t is not null; t = t._parent)
                if (includeInactive || t._go.activeInHierarchy)
                    foreach (var c in t._go._comps) if (c is T x) l.Add(x);
            return l.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            foreach (var c in _comps.ToArray())
                if (c is MonoBehaviour mb && !mb._dead) got |= Engine.Call(mb, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _on, _bound;
        internal Action _fixedUpdate, _update, _lateUpdate;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine._invokes.ForEach(i => { if (i.owner == this) i.dead = true; });
        public void CancelInvoke(string methodName) => Engine._invokes.ForEach(i => { if (i.owner == this && i.method == methodName) i.dead = true; });
        public bool IsInvoking() => Engine._invokes.Exists(i => !i.dead && i.owner == this);
        public bool IsInvoking(string methodName) => Engine._invokes.Exists(i => !i.dead && i.owner == this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null) =>
            Engine.StartCoroutine(this, Engine.Invoke(this, methodName, value) as IEnumerator, methodName);
        public void StopCoroutine(IEnumerator routine) => Engine._coroutines.ForEach(c => { if (c.owner == this && c.root == routine) c.done = true; });
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopCoroutine(string methodName) => Engine._coroutines.ForEach(c => { if (c.owner == this && c.method == methodName) c.done = true; });
        public void StopAllCoroutines() => Engine._coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Engine.New(type);
            Engine.Defaults(so);
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double waitUntil;
        internal Coroutine waitFor;
        internal int frame = -1;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal bool _done = true;
        Action<AsyncOperation> _completed;
        // a handler added once the operation is done runs at once, as in Unity
        public event Action<AsyncOperation> completed { add { if (_done) value?.Invoke(this); else _completed += value; } remove => _completed -= value; }
        internal void Complete() { _done = true; var c = _completed; _completed = null; c?.Invoke(this); }
    }
}
