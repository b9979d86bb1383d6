// Unity's part at start-up: the game's data assets, the boot scene as Unity would load it, and a builder per map scene.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Boot
    {
        public const string BootScene = "MainMenu";
        static Transform _prefabs;

        // Resets the engine and the network, registers the scenes and loads the boot scene (as Unity starts the game).
        public static void Start()
        {
            // Cleared first because Host.Frames stops stepping once Quit is set, so a quit left
            // over from an earlier run would halt this one.
            Host.Quit = false;
            NetworkClient.Shutdown();
            NetworkServer.Shutdown();
            Engine.Reset();
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Projectile"));
            // weapons and creeps' hitboxes meet each other and players' bodies only.
            foreach (string layer in new[] { "Default", "Ignore Raycast", "Creep" }) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Hitbox"), LayerMask.NameToLayer(layer));
            // Removing the handler before adding it keeps exactly one subscription however often
            // Start runs.
            Application.quitting -= OnQuit;
            Application.quitting += OnQuit;
            SceneManager.RegisterBuilder(BootScene, BuildBootScene);
            RegisterMaps();
            SceneManager.LoadScene(BootScene);
        }

        static void OnQuit() => Host.Quit = true;

        /// <summary>
        /// _prefabs is assigned before Data.Create because Data's skill effects are built with
        /// Boot.Prefab, which parents under _prefabs; while it is still null, those prefabs would
        /// land active at the scene root.
        /// </summary>
        static void BuildBootScene()
        {
            var prefabs = new GameObject("Prefabs");
            // Kept inactive, so objects built under it stay inactive and their behaviours get no
            // Awake or Update while they sit here.
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            _prefabs = prefabs.transform;
            var data = _data = Data.Create();
            BuildMenus(data);
        }

        // ---- building blocks ----

        public static GameObject Go(string name, Transform parent, params Type[] components)
        {
            // A missing parent, tested with Unity's bool operator, leaves the object at the scene
            // root; passing false for worldPositionStays keeps the local transform as created.
            var g = new GameObject(name, components);
            if (parent) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>
        /// RectTransform goes first so it replaces the Transform before any UI component that needs
        /// it is added: Ui("Label", p, typeof(Text)) yields RectTransform, then Text.
        /// </summary>
        public static GameObject Ui(string name, Transform parent, params Type[] components) =>
            Go(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

        /// <summary>
        /// Only valid after BuildBootScene has set _prefabs.
        /// </summary>
        public static GameObject Prefab(string name, bool ui, params Type[] components) =>
            ui ? Ui(name, _prefabs, components) : Go(name, _prefabs, components);

        public static T Art<T>(string name) where T : Object => (T)Blank(typeof(T), name);

        // A blank placeholder asset: missing art.
        static Object Blank(Type t, string name)
        {
            // Both texture types get a 1×1 Texture2D, Material gets a null shader, and any other
            // type comes from Activator with non-public constructors allowed.
            var o = t == typeof(Texture2D) || t == typeof(Texture) ? new Texture2D(1, 1) : t == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        /// <summary>
        /// These types are made as new child objects; components in the global namespace other than
        /// MenuElement are not, so fields of those types stay null.
        /// </summary>
        static bool Widget(Type t) =>
            t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t) || t == typeof(MenuElement) || t == typeof(Animator)
            || (typeof(Component).IsAssignableFrom(t) && t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro"));

        static bool Asset(Type t) =>
            t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Mesh)
            || t == typeof(Material) || t == typeof(UnityEngine.Audio.AudioMixer);

        // Unity loads UI widgets that the inspector links; here every serialized widget/art field left null gets a plain one.
        public static void Fill(Component c, int depth = 0)
        {
            // Climbs base types only while they have no namespace, stopping at Unity bases such as
            // MonoBehaviour; DeclaredOnly reads each level's private fields once. The filter keeps
            // public or [SerializeField] fields that are neither [HideInInspector] nor readonly.
            for (var t = c.GetType(); t != null && t.Namespace == null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsInitOnly)
                        FillField(c, c, f, depth);
        }

        static void FillField(Component owner, object holder, FieldInfo f, int depth)
        {
            var t = f.FieldType;
            var v = f.GetValue(holder);
            if (Widget(t) || Asset(t))
            {
                // The cast makes this Unity's ==, so a destroyed reference is replaced too, while
                // any live value is kept.
                if (v as Object == null) f.SetValue(holder, Make(owner, f.Name, t, depth));
            }
            else if (t.IsArray && (Widget(t.GetElementType()) || Asset(t.GetElementType())))
            {
                // A null array is skipped, so callers pre-size the arrays whose slots should be
                // built; slot 2 of _tabs is named "tabs_2" once Make trims the underscore.
                var a = (Array)v;
                for (int i = 0; a != null && i < a.Length; i++)
                    if (a.GetValue(i) as Object == null) a.SetValue(Make(owner, $"{f.Name}_{i}", t.GetElementType(), depth), i);
            }
            else if (t.IsArray && t.GetElementType().IsClass && t.GetElementType().IsDefined(typeof(SerializableAttribute)))
            {
                foreach (var e in (Array)v ?? Array.Empty<object>())
                    if (e != null) foreach (var ef in e.GetType().GetFields()) FillField(owner, e, ef, depth);
            }
        }

        static object Make(Component owner, string field, Type t, int depth)
        {
            string name = field.TrimStart('_');
            if (Asset(t)) return Blank(t, name);
            var g = Ui(name, owner.transform);
            if (t == typeof(GameObject)) return g;
            if (t == typeof(Transform) || t == typeof(RectTransform)) return g.transform;
            var c = g.AddComponent(t);
            if (c is Button) Ui("Text", g.transform, typeof(Text));
            if (c is Slider s) { s.handleRect = Ui("Handle", g.transform, typeof(Image)).GetComponent<RectTransform>(); }
            // Depth bounds the nesting: Fill at 0 may make a component that is filled at 1, whose
            // new components are filled at 2, and components made there stay unfilled.
            if (depth < 2 && c is MonoBehaviour && t.Namespace == null) Fill(c, depth + 1);
            return c;
        }


        // Fills every game component under the root (the boot scene's UI and the list-entry prefabs).
        public static void FillAll(GameObject root)
        {
            // The snapshot is taken first and includes inactive objects, so prefabs under the
            // inactive container are reached; components that Fill adds meanwhile rely on Make's
            // own recursion.
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
                if (c.GetType().Namespace == null) Fill(c);
        }

        // Binds a button's onClick to a handler, as the inspector does.
        public static Button Click(Button b, UnityEngine.Events.UnityAction handler) { b.onClick.AddListener(handler); return b; }

        public static Slider Range(Slider s, float min, float max, float value, bool whole = false)
        {
            // Value is set last because a slider clamps it to its current range: with the default
            // 0–1 range, Range(s, 1, 30, 10) would otherwise end at 1.
            s.minValue = min; s.maxValue = max; s.wholeNumbers = whole; s.value = value;
            return s;
        }
    }
}
