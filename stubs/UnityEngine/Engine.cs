// Stand-in for Unity's player loop, Time and script lifecycle (messages, Invoke, coroutines, Destroy, Instantiate), not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float time => (float)_time;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Each frame adds exactly 1/60 s of unscaled time, however long it really took, whereas
        /// Unity measures the real frame time. With timeScale 0.5, deltaTime is 1/120 s and time
        /// grows by that amount.
        /// </summary>
        internal static void Advance()
        {
            unscaledDeltaTime = 1f / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            _time += deltaTime;
            frameCount++;
        }
        /// <summary>
        /// fixedDeltaTime resets to 1/60 s, one frame's worth, whereas Unity's default is 0.02 s.
        /// </summary>
        internal static void Reset() { _time = 0; deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 1f / 60f; }
    }

    public static class Engine
    {
        internal sealed class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; public bool dead; }

        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> _starts = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> _deferred = new List<MonoBehaviour>();
        internal static readonly List<Invocation> _invokes = new List<Invocation>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> _destroyQueue = new List<(Object, double)>();
        internal static int _loading;

        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            SceneManager.FinishLoads();

            var starts = _starts.ToArray();
            _starts.Clear();
            foreach (var mb in starts)
                if (!mb._dead && mb._on && !mb._started) { mb._started = true; Call(mb, "Start"); }

            // Exactly one FixedUpdate pass and one physics step of fixedDeltaTime run every frame,
            // even at timeScale 0. Unity runs as many fixed steps as the scaled time covers, so
            // none while paused and sometimes several in one frame.
            Pass(0);
            Physics.Simulate(Time.fixedDeltaTime);
            Pass(1);

            for (int i = 0, n = _invokes.Count; i < n; i++)
            {
                var iv = _invokes[i];
                if (iv.dead || iv.owner._dead) { iv.dead = true; continue; }
                if (iv.due > Time._time + 1e-9) continue;
                if (iv.rate > 0) iv.due += iv.rate; else iv.dead = true;
                Call(iv.owner, iv.method);
            }
            _invokes.RemoveAll(iv => iv.dead);

            for (int i = 0, n = _coroutines.Count; i < n; i++)
            {
                var co = _coroutines[i];
                if (co.done || co.owner._dead) { co.done = true; continue; }
                if (co.frame == Time.frameCount || co.waitUntil > Time._time + 1e-9 || (co.waitFor != null && !co.waitFor.done)) continue;
                co.waitFor = null;
                Step(co);
            }
            _coroutines.RemoveAll(c => c.done);

            Pass(2);

            for (int i = 0; i < _destroyQueue.Count; i++)
                if (_destroyQueue[i].due <= Time._time + 1e-9) { var o = _destroyQueue[i].obj; _destroyQueue.RemoveAt(i--); DestroyNow(o); }
            _behaviours.RemoveAll(b => b._dead);
        }

        static void Pass(int which)
        {
            for (int i = 0, n = _behaviours.Count; i < n; i++)
            {
                var mb = _behaviours[i];
                if (!mb._on || !mb._started || mb._dead) continue;
                if (!mb._bound) Bind(mb);
                var a = which == 0 ? mb._fixedUpdate : which == 1 ? mb._update : mb._lateUpdate;
                if (a == null) continue;
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Bind(MonoBehaviour mb)
        {
            mb._bound = true;
            Action D(string n) { var m = Find(mb.GetType(), n); return m != null && m.GetParameters().Length == 0 ? (Action)m.CreateDelegate(typeof(Action), mb) : null; }
            mb._fixedUpdate = D("FixedUpdate"); mb._update = D("Update"); mb._lateUpdate = D("LateUpdate");
        }

        public static void Reset()
        {
            _loading = 0;
            foreach (var s in SceneManager.AllScenes())
                foreach (var g in s.roots.ToArray()) DestroyNow(g);
            _behaviours.Clear(); _starts.Clear(); _deferred.Clear(); _invokes.Clear(); _coroutines.Clear(); _destroyQueue.Clear();
            SceneManager.Reset();
            Resources._assets.Clear();
            Input.Reset();
            Time.Reset();
            Screen.SetResolution(1920, 1080, true);
        }

        internal static IEnumerable<T> AllActive<T>(Scene scene)
        {
            var l = new List<T>();
            if (scene._d != null) foreach (var g in scene._d.roots.ToArray()) Collect(g, false, l);
            return l;
        }

        // ---- lifecycle ----

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition) { m = x; break; }
            return _methods[(type, name)] = m;
        }

        internal static object Invoke(Object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{name} couldn't be called."); return null; }
            return Run(target, m, arg);
        }
        internal static bool Call(Object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            if (Run(target, m, arg) is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            return true;
        }
        static object Run(Object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb._dead) return;
            bool act = mb._go.activeInHierarchy;
            if (act && !mb._awoken)
            {
                if (_loading > 0) { _deferred.Add(mb); return; }
                mb._awoken = true;
                Call(mb, "Awake");
                if (mb._dead) return;
                act = mb._go.activeInHierarchy;
            }
            bool on = act && mb._enabled && mb._awoken;
            if (on && !mb._on) { mb._on = true; Call(mb, "OnEnable"); if (!mb._started) _starts.Add(mb); }
            else if (!on && mb._on) { mb._on = false; Call(mb, "OnDisable"); }
            if (!act) foreach (var c in _coroutines) if (c.owner == mb) c.done = true;
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (var c in g._comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var t in g.transform._children.ToArray()) RefreshTree(t._go);
        }

        internal static void WakeDeferred()
        {
            var l = _deferred.ToArray();
            _deferred.Clear();
            foreach (var mb in l) Refresh(mb);
        }

        internal static void Collect<T>(GameObject g, bool includeInactive, List<T> into)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g._comps) if (c is T x) into.Add(x);
            foreach (var t in g.transform._children) Collect(t._go, includeInactive, into);
        }

        internal static bool IsPrefabRoot(GameObject root) => !root._activeSelf && root._name == "Prefabs";

        internal static Component Attach(GameObject g, Type type)
        {
            var c = (Component)New(type);
            c._go = g;
            g._comps.Add(c);
            if (c is MonoBehaviour mb) _behaviours.Add(mb);
            return c;
        }

        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static void DestroyNow(Object o)
        {
            if (o is null || o._dead || !_dying.Add(o)) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                void Walk(GameObject x) { all.Add(x); foreach (var t in x.transform._children) Walk(t._go); }
                Walk(g);
                foreach (var x in all) foreach (var c in x._comps.ToArray()) if (c is MonoBehaviour mb && mb._on) { mb._on = false; Call(mb, "OnDisable"); }
                foreach (var x in all) foreach (var c in x._comps.ToArray()) if (c is MonoBehaviour mb && mb._awoken && !mb._dead) Call(mb, "OnDestroy");
                foreach (var x in all) { x._dead = true; foreach (var c in x._comps) c._dead = true; }
                var p = g.transform._parent;
                if (p is not null) p._children.Remove(g.transform); else g._scene.roots.Remove(g);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._on) { mb._on = false; Call(mb, "OnDisable"); }
                    if (mb._awoken) Call(mb, "OnDestroy");
                }
                c._dead = true;
                c._go._comps.Remove(c);
            }
            else o._dead = true;
            _dying.Remove(o);
        }
        static readonly HashSet<Object> _dying = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        // ---- Invoke and coroutines ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            var m = Find(mb.GetType(), method);
            if (m == null || m.GetParameters().Length != 0) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called."); return; }
            _invokes.Add(new Invocation { owner = mb, method = method, due = Time._time + time, rate = rate });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!mb._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine, method = method };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitUntil = Time._time + w._seconds; return;
                    case Coroutine c: co.waitFor = c; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: return;
                }
            }
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot) where T : Object
        {
            if (original is null || original._dead) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?._go;
            if (src is null) return (T)original.Copy();

            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var scene = parent is not null ? parent._go._scene : SceneManager.Target;
            GameObject Clone(GameObject s, Transform into)
            {
                var g = new GameObject(s._name, s.transform is RectTransform, scene) { layer = s.layer, tag = s.tag, _activeSelf = s._activeSelf };
                map[s] = g;
                Transform st = s.transform, gt = g.transform;
                map[st] = gt;
                pairs.Add((st, gt));
                gt._lp = st._lp; gt._lr = st._lr; gt._ls = st._ls;
                if (into is not null) { scene.roots.Remove(g); gt._parent = into; into._children.Add(gt); }
                foreach (var c in s._comps)
                {
                    if (c is Transform) continue;
                    var n = Attach(g, c.GetType());
                    if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (var ch in st._children) Clone(ch._go, gt);
                return g;
            }
            var root = Clone(src, null);
            root._name = src._name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(to, from, map);

            var rt = root.transform;
            if (parent is not null) rt.Reparent(parent, worldStays);
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot; }
            RefreshTree(root);
            return (T)map[original];
        }

        // ---- Unity serialization emulation ----

        enum K { Skip, Plain, Str, Ref, Del, Arr, List, Cls, Struct }
        static readonly Dictionary<Type, K> _kinds = new Dictionary<Type, K>();
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        static K KindOf(Type t)
        {
            if (_kinds.TryGetValue(t, out var k)) return k;
            _kinds[t] = K.Skip; // guards recursion while computing
            // An array or list whose element is itself an array or list, such as int[][] or
            // List<int[]>, gets K.Arr or K.List below. Unity serializes neither nested form, so it
            // would not copy such a field on Instantiate, while this code does.
            if (t.IsPrimitive || t.IsEnum) k = K.Plain;
            else if (typeof(Delegate).IsAssignableFrom(t)) k = K.Del;
            else if (t == typeof(string)) k = K.Str;
            else if (typeof(Object).IsAssignableFrom(t)) k = K.Ref;
            else if (t.IsArray) k = t.GetArrayRank() == 1 && KindOf(t.GetElementType()) != K.Skip ? K.Arr : K.Skip;
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) k = KindOf(t.GetGenericArguments()[0]) != K.Skip ? K.List : K.Skip;
            else if ((t.Namespace ?? "").StartsWith("System") || !((t.Attributes & TypeAttributes.Serializable) != 0 || IsStub(t)) || t.IsAbstract || t.IsInterface) k = K.Skip;
            else if (t.IsValueType) k = Array.TrueForAll(Fields(t), f => KindOf(f.FieldType) == K.Plain) ? K.Plain : K.Struct;
            else k = K.Cls;
            return _kinds[t] = k;
        }

        static bool IsStub(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

        // Serialized fields: public or [SerializeField], not static/const/readonly/[NonSerialized]; every field of a
        // UnityEngine/TMPro stand-in counts (Unity copies native components whole). Core base classes are skipped.
        static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var a)) return a;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || IsStub(t)))
                        l.Add(f);
            return _fields[type] = l.FindAll(f => KindOf(f.FieldType) != K.Skip).ToArray();
        }

        internal static void Defaults(object o) => CopyFields(o, o, null);

        static void CopyFields(object to, object from, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(to.GetType())) f.SetValue(to, Ser(f.GetValue(from), f.FieldType, 0, map));
        }

        // One pass of "serialize then deserialize": with map == null it fills defaults in place, otherwise it deep-copies
        // and points references found in map at their clones.
        static object Ser(object v, Type t, int depth, Dictionary<Object, Object> map)
        {
            switch (KindOf(t))
            {
                case K.Str: return v ?? "";
                case K.Ref: return map != null && v is Object o && map.TryGetValue(o, out var m) ? m : v;
                case K.Del: // like a persistent listener: a handler on a cloned object is re-pointed at its clone
                    // Unity never serializes delegate fields, so its clone keeps the field's
                    // initial value. Here the field is copied, each handler whose target is in map
                    // is rebound to that target's clone, and every other handler is kept.
                    if (map == null || v is not Delegate d) return v;
                    return Delegate.Combine(Array.ConvertAll(d.GetInvocationList(), x =>
                        x.Target is Object ot && map.TryGetValue(ot, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x));
                case K.Arr:
                {
                    var et = t.GetElementType();
                    if (v is not Array a) return Array.CreateInstance(et, 0);
                    var r = map == null ? a : Array.CreateInstance(et, a.Length);
                    if (KindOf(et) == K.Plain) { if (r != a) Array.Copy(a, r, a.Length); return r; }
                    for (int i = 0; i < a.Length; i++) r.SetValue(Ser(a.GetValue(i), et, depth + 1, map), i);
                    return r;
                }
                case K.List:
                {
                    var et = t.GetGenericArguments()[0];
                    if (v is not IList a) return Activator.CreateInstance(t);
                    var r = map == null ? a : (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < a.Count; i++)
                    {
                        var x = Ser(a[i], et, depth + 1, map);
                        if (r == a) a[i] = x; else r.Add(x);
                    }
                    return r;
                }
                case K.Cls:
                {
                    // Unity stops serializing at a depth of 10. Here a top-level field is depth 0
                    // and each class level below it adds 1, so a class value at depth 8 or more is
                    // cut off: on a clone it becomes null, and when filling defaults it stays as
                    // found.
                    if (depth > 7) return map == null ? v : null;
                    var target = v == null || map != null ? New(t) : v;
                    CopyFieldsAt(target, v ?? target, depth, map);
                    return target;
                }
                case K.Struct:
                {
                    v ??= Activator.CreateInstance(t);
                    if (depth <= 7) CopyFieldsAt(v, v, depth, map);
                    return v;
                }
                default: return v;
            }
        }
        static void CopyFieldsAt(object to, object from, int depth, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(to.GetType())) f.SetValue(to, Ser(f.GetValue(from), f.FieldType, depth + 1, map));
        }

        internal static FieldInfo[] SerializedFields(Type t) => Fields(t);
    }
}
