// Stands in for Unity's serializer: which fields a component keeps, and the deep copy Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] s_core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // Scripts (the game's, tests') follow Unity's rules; the stand-ins' own state (the UnityEngine and Plugins
        // assemblies) is kept whole except [NonSerialized] fields and delegates.
        internal static bool IsGameType(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return a != "UnityEngine" && a != "Plugins";
        }

        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] r;
                if (s_fields.TryGetValue(type, out r)) return r;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && Array.IndexOf(s_core, t) < 0; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Inst))
                        if (IsSerialized(f)) list.Add(f);
                return s_fields[type] = list.ToArray();
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (!IsGameType(f.DeclaringType)) return true;
            if (f.IsInitOnly) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return CanSerialize(f.FieldType);
        }

        internal static bool CanSerialize(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && CanSerializeElement(t.GetElementType());
            if (IsList(t)) return CanSerializeElement(t.GetGenericArguments()[0]);
            return CanSerializeElement(t);
        }

        static bool CanSerializeElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t)
        {
            // Generic classes are left out here, though Unity's serializer also accepts fields
            // whose type is a closed generic [Serializable] class.
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System";
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // After loading, Unity never leaves a serialized string, array, list or [Serializable] class of a script null.
        internal static void FillNulls(object target, int depth = 0)
        {
            // Filling stops past depth 7 here, whereas Unity's serializer follows nested classes
            // to a depth of 10.
            if (target == null || depth > 7) return;
            Type type = target.GetType();
            if (!IsGameType(type)) return;
            foreach (FieldInfo f in Fields(type))
            {
                object v = f.GetValue(target);
                Type ft = f.FieldType;
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft) || IsSerializableClass(ft)) v = New(ft);
                    else continue;
                    f.SetValue(target, v);
                }
                if (IsSerializableClass(ft)) FillNulls(v, depth + 1);
                else if (v is IList l && !(l is Array && ft.GetElementType().IsValueType))
                    foreach (object e in l) if (e != null && IsSerializableClass(e.GetType())) FillNulls(e, depth + 1);
            }
        }

        // Copies the serialized fields of src into dst. map (by reference) holds the clones made so far: the original
        // hierarchy's objects and components are pre-filled; other scene objects and assets are kept as they are.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object c;
            if (map.TryGetValue(v, out c)) return c;
            Type t = v.GetType();
            if (v is Object || t.IsPrimitive || t.IsEnum || v is string || v is Type || v is Delegate || v is MemberInfo) return v;
            if (t.IsValueType && (t.Namespace == "UnityEngine" || t.Namespace == "System")) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = r;
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (t.IsGenericType && (v is IList || v is IDictionary))
            {
                object r = Activator.CreateInstance(t);
                map[v] = r;
                if (v is IList l) foreach (object e in l) ((IList)r).Add(Copy(e, map));
                else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)r)[e.Key] = Copy(e.Value, map);
                return r;
            }
            if (t.Namespace == "System" || t.Namespace?.StartsWith("System.") == true || IsGameType(t) && !t.IsValueType && !IsSerializableClass(t)) return v;
            object o = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
            if (!t.IsValueType) map[v] = o;
            CopyFields(v, o, map);
            return o;
        }
    }
}
