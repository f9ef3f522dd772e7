// Stand-in for Unity's serializer: the defaults AddComponent and CreateInstance give serialized fields,
// and the field copy Instantiate makes (references inside the copied hierarchy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly Engine = typeof(Serializer).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) yield return f;
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Unity's defaults for null serialized fields of the game's own types.</summary>
        internal static void ApplyDefaults(object o, int depth = 0)
        {
            if (o.GetType().Assembly == Engine || depth > 7) return;
            foreach (var f in AllFields(o.GetType()).Where(IsSerialized))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(o, v);
                if (!(v is string) && !(v is IEnumerable)) ApplyDefaults(v, depth + 1);
            }
        }

        /// <summary>Copies what Instantiate copies: the serialized fields of the game's components and the
        /// whole state of the engine's own, with references into the copied hierarchy remapped.</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            bool engine = from.GetType().Assembly == Engine;
            foreach (var f in AllFields(from.GetType()))
                if (engine ? !f.IsInitOnly || !f.FieldType.IsValueType : IsSerialized(f))
                    f.SetValue(to, Copy(f.GetValue(from), map, engine));
        }

        static object Copy(object v, Dictionary<object, object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object u: return map.TryGetValue(u, out var m) ? m : u;
                case string _: return v;
                case Delegate d: return Remap(d, map);
                case Events.UnityEventBase e: return e.CloneWith(d => Remap(d, map));
            }
            var t = v.GetType();
            // Structs, including the game's [Serializable] ones, are returned as they are. An
            // object reference inside one therefore still points into the original hierarchy,
            // whereas Unity's Instantiate remaps references held in serialized structs as well.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, engine), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in list) n.Add(Copy(x, map, engine));
                return n;
            }
            if (v is IDictionary dict && engine)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry x in dict) n[x.Key] = x.Value;
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                var n = New(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            if (d == null) return null;
            var parts = d.GetInvocationList().Select(p => p.Target != null && map.TryGetValue(p.Target, out var nt)
                ? Delegate.CreateDelegate(p.GetType(), nt, p.Method) : p);
            return Delegate.Combine(parts.ToArray());
        }
    }
}
