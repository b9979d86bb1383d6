// The host's typed commands (frames, press, hold, call, set, get, quit): what Unity's player and UI events do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Set by the quit command or by Boot's quitting handler; Frames checks it before each
        /// frame.
        /// </summary>
        public static bool Quit;
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Invariant culture keeps "0.5" parsing, and floats printing with a dot, whatever the
        /// machine's locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++) Engine.RunFrame();
        }

        // Runs one command line and writes what it prints to output.
        public static void Execute(string line, TextWriter output)
        {
            // At most three parts, and the third keeps its inner spaces: "call Input.SetAxis Mouse
            // X 1" gives "call", "Input.SetAxis" and "Mouse X 1".
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            try
            {
                switch (parts[0])
                {
                    // A missing argument or a bad number throws here and is reported by the catch
                    // as an error line, so later commands still run.
                    case "frames": Frames(int.Parse(parts[1])); break;
                    case "press": Hold(parts[1], 1); break;
                    case "hold": Hold(parts[1], int.Parse(parts[2])); break;
                    case "call": Call(parts[1], parts.Length > 2 ? parts[2] : null, output); break;
                    case "set": Set(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                    case "get": output.WriteLine($"{parts[1]} = {Show(Get(parts[1]))}"); break;
                    case "quit": Quit = true; break;
                    default: output.WriteLine($"unknown command: {parts[0]}"); break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions from invoked code in TargetInvocationException; one
                // level is unwrapped so the inner message shows.
                output.WriteLine($"error: {(e is TargetInvocationException t ? t.InnerException : e).Message}");
            }
        }

        // KEY or KEY+KEY...: keys held together (walk and dash: W+LeftShift).
        static void Hold(string keys, int frames)
        {
            // Names match case-insensitively, so "w+leftshift" works; every key is parsed before
            // any is pressed, so a bad name presses nothing, and press is the one-frame case.
            var codes = keys.Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
            foreach (var c in codes) Input.SetKey(c, true);
            Frames(frames);
            foreach (var c in codes) Input.SetKey(c, false);
        }

        // TYPE or TYPE[i]: the (i-th) active component of that type in creation order; null target for static types.
        static object Target(string spec, out Type type)
        {
            int i = 0, b = spec.IndexOf('[');
            string name = b < 0 ? spec : spec[..b];
            if (b >= 0) i = int.Parse(spec[(b + 1)..spec.IndexOf(']')]);
            // The type is found by its simple name across all loaded assemblies; sorting on
            // Namespace != null puts global-namespace types first, since false sorts before true,
            // so such a type wins over a namespaced one with the same name.
            type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => t.Name == name).OrderBy(t => t.Namespace != null).FirstOrDefault()
                ?? throw new Exception($"no type {name}");
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            var found = typeof(Object).GetMethods().First(m => m.Name == "FindObjectsOfType" && m.IsGenericMethod && m.GetParameters().Length == 1)
                .MakeGenericMethod(type).Invoke(null, new object[] { false });
            var list = ((Array)found).Cast<Object>().OrderBy(o => o.GetInstanceID()).ToList();
            // An explicit index past the end throws; a bare type with no active instance gives
            // null, which Walk then treats as a static lookup on that type.
            return i < list.Count ? list[i] : b >= 0 ? throw new Exception($"no active {spec}") : null;
        }

        /// <summary>
        /// Nearest class first and field before property, so a derived member hides a base one of
        /// the same name; DeclaredOnly at each level also reaches private fields of base classes.
        /// </summary>
        internal static MemberInfo Member(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var m = (MemberInfo)t.GetField(name, All | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (m != null) return m;
            }
            return null;
        }

        static object Value(MemberInfo m, object o) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);

        // Walks TYPE.a.b[i].c and returns the holder of the last member with that member.
        static object Walk(string path, out object holder, out MemberInfo last, out int index) => Walk(path, out holder, out last, out index, out _);
        /// <summary>
        /// For "Slider[0].value" the result is the value, holder the slider and last its value
        /// property; after an indexed segment such as "a.list[2]", holder is the list and index is
        /// 2, which lets Set write the element back.
        /// </summary>
        static object Walk(string path, out object holder, out MemberInfo last, out int index, out Type type)
        {
            var segs = path.Split('.');
            object cur = Target(segs[0], out type);
            holder = null; last = null; index = -1;
            for (int s = 1; s < segs.Length; s++)
            {
                string seg = segs[s];
                int b = seg.IndexOf('['), idx = -1;
                if (b >= 0) { idx = int.Parse(seg[(b + 1)..seg.IndexOf(']')]); seg = seg[..b]; }
                // When the current value is null, the declared type of the previous member, or the
                // target type, is used, so static members can be reached from a null start.
                var t = cur?.GetType() ?? type;
                var m = Member(t, seg) ?? throw new Exception($"no member {seg} on {t.Name}");
                holder = cur; last = m; index = -1;
                cur = Value(m, cur);
                type = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                if (idx >= 0)
                {
                    holder = cur; index = idx;
                    cur = cur is IList l ? l[idx] : throw new Exception($"{seg} is not indexable");
                }
            }
            return cur;
        }

        public static object Get(string path) => Walk(path, out _, out _, out _);

        // value: a struct already changed along the path, written back into what holds it.
        public static void Set(string path, string text, object value = null)
        {
            // A path ending at a widget sets the widget's own value, so "set Slider[0] 0.5" moves
            // the slider; this also covers bare targets, where there is no member to set.
            var cur = Walk(path, out var holder, out var m, out int index);
            switch (cur)
            {
                case InputField f: f.text = text; return;
                case Slider s: s.value = float.Parse(text, Inv); return;
                case Toggle t: t.isOn = bool.Parse(text); return;
                case Dropdown d: d.value = int.Parse(text); return;
            }
            if (m == null) throw new Exception("nothing to set");
            // The element type comes from the array, or from the first generic argument of a list
            // such as List<T>.
            if (index >= 0) { var l = (IList)holder; l[index] = value ?? Convert(text, l.GetType().IsArray ? l.GetType().GetElementType() : l.GetType().GetGenericArguments()[0]); return; }
            if (m is FieldInfo f2) f2.SetValue(holder, value ?? Convert(text, f2.FieldType));
            else ((PropertyInfo)m).SetValue(holder, value ?? Convert(text, ((PropertyInfo)m).PropertyType));
            // A struct reached through a member is a boxed copy, so after changing it the copy is
            // written back to its parent path: "set X.pos.x 3" changes x in a copy of pos, then
            // sets X.pos to that copy, repeating upward while holders are structs.
            if (holder is ValueType) Set(path[..path.LastIndexOf('.')], null, holder);
        }

        static void Call(string spec, string arg, TextWriter output)
        {
            int dot = spec.LastIndexOf('.');
            // Everything before the last dot is walked as a path, so "call
            // InGameUI.Close_EscapeMenu" targets the first active InGameUI, and a non-component
            // type leads to a static call.
            object target = dot < 0 ? throw new Exception("use TYPE.METHOD") : Walk(spec[..dot], out _, out _, out _, out var type);
            type = target?.GetType() ?? type;
            string name = spec[(dot + 1)..];
            var methods = new List<MethodInfo>();
            for (var t = type; t != null; t = t.BaseType)
                methods.AddRange(t.GetMethods(All | BindingFlags.DeclaredOnly).Where(x => x.Name == name));
            // With no argument a parameterless overload is preferred, and with one argument a
            // one-parameter overload; otherwise any method with one or two parameters is taken,
            // and a missing argument for a single parameter converts to its default.
            var method = methods.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length is 1 or 2)
                ?? throw new Exception($"no method {name} on {type.Name}");
            var ps = method.GetParameters();
            // two parameters: the argument's last word is the second (call Input.SetAxis Mouse X 1).
            int sp = ps.Length == 2 ? arg?.LastIndexOf(' ') ?? -1 : -1;
            var args = ps.Length == 0 ? null : sp > 0 ? new[] { Convert(arg[..sp], ps[0].ParameterType), Convert(arg[(sp + 1)..], ps[1].ParameterType) } : new[] { Convert(arg, ps[0].ParameterType) };
            var result = method.Invoke(method.IsStatic ? null : target, args);
            // Results are printed unless the method is void or returns an IEnumerator, so
            // coroutine-style methods print nothing.
            if (method.ReturnType != typeof(void) && !(result is IEnumerator)) output.WriteLine($"{spec} -> {Show(result)}");
        }

        static object Convert(string text, Type t)
        {
            // Checked before the null test so a pointer event is built even without text,
            // defaulting to the left button.
            if (t == typeof(PointerEventData))
                return new PointerEventData(EventSystem.current) { button = text == null ? PointerEventData.InputButton.Left : Enum.Parse<PointerEventData.InputButton>(text, true) };
            // Null text, as from a call with no argument, gives a value type's default or null.
            if (text == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return text;
            if (t.IsEnum) return Enum.Parse(t, text, true);
            if (t == typeof(Vector3)) { var v = text.Trim('(', ')').Split(',').Select(x => float.Parse(x, Inv)).ToArray(); return new Vector3(v[0], v[1], v[2]); }
            if (text == "null" && !t.IsValueType) return null;
            // an object is given by its path (`StatusEntity[1]`), plain data by its fields (`_currentDuration=12,_scriptableCondition=PATH`).
            if (typeof(Object).IsAssignableFrom(t)) return Get(text);
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute)))
            {
                var o = Activator.CreateInstance(t);
                // Field names use the All flags, so private fields can be given; pairs are split
                // on commas and each at its first '=', so a nested value cannot itself contain a
                // comma.
                foreach (var p in text.Split(',').Select(x => x.Split('=', 2))) { var f = t.GetField(p[0], All); f.SetValue(o, Convert(p[1], f.FieldType)); }
                return o;
            }
            return System.Convert.ChangeType(text, t, Inv);
        }

        /// <summary>
        /// Case order matters: text widgets come before the general Object case so a label prints
        /// its text, and string comes before IEnumerable because a string is enumerable.
        /// </summary>
        public static string Show(object v)
        {
            switch (v)
            {
                case null: return "null";
                case string s: return s;
                case Text t: return t.text;
                case TMPro.TextMeshProUGUI t: return t.text;
                case InputField f: return f.text;
                case Slider s: return Show(s.value);
                case Toggle t: return Show(t.isOn);
                case Dropdown d: return Show(d.value);
                // Unity's bool test makes a destroyed object print as null.
                case Object o: return o ? o.name : "null";
                case float f: return f.ToString(Inv);
                case double d: return d.ToString(Inv);
                case IEnumerable e:
                    var items = e.Cast<object>().Select(Show).ToList();
                    // A collection prints its count and then its items, e.g. "2 [Bread, Slime
                    // Gel]".
                    return $"{items.Count} [{string.Join(", ", items)}]";
                case IFormattable f: return f.ToString(null, Inv);
                default: return v.ToString();
            }
        }
    }
}
