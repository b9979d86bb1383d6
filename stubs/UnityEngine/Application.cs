// Stand-in for UnityEngine's Application, Debug, JsonUtility and Resources, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// dataPath and persistentDataPath both give this one directory: UNITY_DATA_PATH when it is
        /// set and non-empty, otherwise Data under the working directory. In Unity they are
        /// different folders.
        /// </summary>
        static string DataDir => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") is { Length: > 0 } p ? p : Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static string dataPath => DataDir;
        public static string persistentDataPath => DataDir;
        /// <summary>
        /// This is settable here, whereas Unity's Application.version is read-only and comes from
        /// the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only raises quitting, and the process keeps running, unlike a Unity player, which
        /// closes.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Log(string condition, string stackTrace, LogType type, string line)
        {
            Console.Out.WriteLine(line);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) =>
            Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception, exception.ToString());
        /// <summary>
        /// Log, warning and error messages reach logMessageReceived with an empty stack trace,
        /// where Unity normally passes one. Each message is also printed to standard output.
        /// </summary>
        static void Write(object message, LogType type)
        {
            string s = message?.ToString() ?? "Null";
            Application.Log(s, "", type, s);
        }
    }

    public static class Resources
    {
        internal static readonly List<(string path, Object asset)> _assets = new List<(string, Object)>();
        /// <summary>
        /// Unity's Resources has no Register. Here Load and LoadAll see only assets registered this
        /// way, and Load returns the first registered asset of the type at that exact path, or
        /// null.
        /// </summary>
        public static void Register(string path, Object asset) => _assets.Add((path, asset));
        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object => _assets.Find(a => a.path == path && a.asset is T).asset as T;
        public static Object[] LoadAll(string path) => LoadAll<Object>(path);
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = path.TrimEnd('/');
            var l = new List<T>();
            foreach (var (p, a) in _assets)
                if (a is T t && (dir == "" || p == dir || p.StartsWith(dir + "/"))) l.Add(t);
            return l.ToArray();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = Engine.New(type);
            using (var doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, o);
            Engine.Defaults(o);
            return o;
        }

        static void WriteObject(Utf8JsonWriter w, object o)
        {
            w.WriteStartObject();
            foreach (var f in Engine.SerializedFields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(o), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object u && u ? u.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (v is IList list)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (var x in list) Write(w, x, et);
                w.WriteEndArray();
            }
            else if (v == null) w.WriteNullValue();
            else WriteObject(w, v);
        }

        static void ReadInto(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Engine.SerializedFields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(target, Read(p, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonElement e, Type t, object existing)
        {
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    object target = existing ?? Engine.New(t);
                    ReadInto(e, target);
                    return target;
                case JsonValueKind.Array:
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (var x in e.EnumerateArray()) items.Add(Read(x, et, null));
                    if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var x in items) l.Add(x);
                    return l;
                case JsonValueKind.String:
                    return t.IsEnum ? Enum.Parse(t, e.GetString()) : e.GetString();
                case JsonValueKind.Number:
                    if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
                    if (t == typeof(float)) return (float)e.GetDouble();
                    if (t == typeof(double)) return e.GetDouble();
                    return Convert.ChangeType(e.GetDecimal(), t);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return existing;
            }
        }
    }
}
