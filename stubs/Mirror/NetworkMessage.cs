// Stand-in for Mirror's NetworkMessage marker; messages are deep-copied instead of serialized, not Mirror's code.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Mirror
{
    public interface NetworkMessage { }

    internal static class MessageCopy
    {
        // plain data is copied member by member; immutable values and UnityEngine.Object references are kept
        internal static object Copy(object value)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is UnityEngine.Object || value is Delegate || value is MemberInfo)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i)), i);
                return copy;
            }
            // Unlike Mirror's serialization, private fields and nested class instances are copied
            // as well.
            object result = RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(result, Copy(field.GetValue(value)));
            return result;
        }
    }
}
