// Stands in for Unity's prefab assets: builds a GameObject hierarchy from the plain JSON description in Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        static readonly JsonDocumentOptions s_options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Load(string json, string path)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, s_options))
            {
                var pending = new List<Action>();
                GameObject root = Build(doc.RootElement, null, null, pending, path);
                foreach (Action a in pending) a();
                foreach (Component c in root.GetComponentsInChildren<Component>(true)) Serialization.FillNulls(c);
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, GameObject root, List<Action> pending, string path)
        {
            var go = new GameObject(Str(e, "name") ?? (parent == null ? path.Substring(path.LastIndexOf('/') + 1) : "GameObject"));
            go.MarkAsAsset();
            if (parent != null) go.transform.SetParent(parent, false);
            if (root == null) root = go;
            JsonElement v;
            if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
            if (e.TryGetProperty("active", out v)) go.SetActive(v.GetBoolean());

            var claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    string typeName = Str(ce, "type");
                    Type type = FindType(typeName);
                    // An unknown component type stops the whole load with an exception, where
                    // Unity keeps a missing-script component on the object and logs a warning.
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                        throw new Exception("Prefab " + path + ": unknown component type '" + typeName + "'");
                    if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
                    Component c = null;
                    foreach (Component x in go.GetComponents(type))
                        if (x.GetType() == type && !claimed.Contains(x)) { c = x; break; }
                    if (c == null) c = go.AddComponent(type);
                    if (c == null) throw new Exception("Prefab " + path + ": cannot add component '" + typeName + "'");
                    claimed.Add(c);
                    JsonElement f;
                    if (ce.TryGetProperty("enabled", out f)) SetMember(c, "enabled", f, root, path);
                    if (ce.TryGetProperty("fields", out f))
                    {
                        JsonElement fields = f.Clone();
                        GameObject r = root;
                        Component comp = c;
                        pending.Add(() => { foreach (JsonProperty p in fields.EnumerateObject()) SetMember(comp, p.Name, p.Value, r, path); });
                    }
                }
            // Transform values after the components, since RectTransform may have replaced the Transform.
            if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), root, path);
            if (e.TryGetProperty("euler", out v)) go.transform.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), root, path);
            if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), root, path);
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement ch in v.EnumerateArray()) Build(ch, go.transform, root, pending, path);
            return go;
        }

        static string Str(JsonElement e, string name)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        internal static Type FindType(string name)
        {
            lock (s_types)
            {
                Type t;
                if (s_types.TryGetValue(name, out t)) return t;
                foreach (string a in new[] { "Assembly-CSharp", "Plugins" })
                    try { AppDomain.CurrentDomain.Load(a); } catch (Exception) { }
                // The game's assembly first, then plugins, then the engine; a full name, then a bare name, then a nested one (Outer.Inner).
                var asms = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(x => !x.IsDynamic && !x.GetName().Name.StartsWith("System") && !x.GetName().Name.StartsWith("Microsoft"))
                    .OrderBy(x => x.GetName().Name == "Assembly-CSharp" ? 0 : x.GetName().Name == "Plugins" ? 1 : x == typeof(Object).Assembly ? 2 : 3).ToList();
                foreach (var asm in asms)
                {
                    t = asm.GetType(name, false);
                    if (t != null) break;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                    types = types.Where(x => typeof(Object).IsAssignableFrom(x)).ToArray();
                    t = types.FirstOrDefault(x => x.Name == name && !x.IsNested && x.Namespace == null)
                        ?? types.FirstOrDefault(x => x.Name == name && !x.IsNested)
                        ?? types.FirstOrDefault(x => x.FullName.Replace('+', '.').EndsWith("." + name));
                    if (t != null) break;
                }
                return s_types[name] = t;
            }
        }

        static void SetMember(object target, string name, JsonElement value, GameObject root, string path)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                // Unity's serializer fills only public fields or ones marked SerializeField, and
                // never properties; this sets any instance field, private ones included, and
                // otherwise a public writable property.
                FieldInfo f = t.GetField(name, flags);
                PropertyInfo p = f == null ? t.GetProperty(name, flags & ~BindingFlags.NonPublic) : null;
                if (f == null && (p == null || !p.CanWrite)) continue;
                Type type = f != null ? f.FieldType : p.PropertyType;
                object v;
                if (typeof(UnityEventBase).IsAssignableFrom(type) && value.ValueKind == JsonValueKind.Array)
                {
                    // Persistent calls: [{ "target": "@path:Type", "method": "Name", "arg": value }]
                    var ev = (UnityEventBase)((f != null ? f.GetValue(target) : p.GetValue(target)) ?? Serialization.New(type));
                    foreach (JsonElement call in value.EnumerateArray()) ev.AddPersistentCall(PersistentCall(call, root, path));
                    v = ev;
                }
                else v = Convert(value, type, root, path);
                if (f != null) f.SetValue(target, v);
                else p.SetValue(target, v);
                return;
            }
            // A name that matches no field or property throws here, while Unity silently drops
            // serialized data for fields that no longer exist.
            throw new Exception("Prefab " + path + ": " + target.GetType().Name + " has no field '" + name + "'");
        }

        static PersistentCall PersistentCall(JsonElement e, GameObject root, string path)
        {
            JsonElement arg;
            var call = new PersistentCall { method = Str(e, "method"), hasArg = e.TryGetProperty("arg", out arg) && arg.ValueKind != JsonValueKind.Null };
            string target = Str(e, "target");
            call.target = Reference(target, target.Contains(':') ? typeof(Component) : typeof(GameObject), root, path);
            MethodInfo m = call.FindMethod();
            if (m == null) throw new Exception("Prefab " + path + ": " + call.target.GetType().Name + " has no method '" + call.method + "'");
            if (call.hasArg) call.arg = Convert(arg, m.GetParameters()[0].ParameterType, root, path);
            return call;
        }

        static object Convert(JsonElement v, Type type, GameObject root, string path)
        {
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : Enum.Parse(type, v.GetString());
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String) return Reference(v.GetString(), type, root, path);
            if (v.ValueKind == JsonValueKind.Array)
            {
                JsonElement[] items = v.EnumerateArray().ToArray();
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                    for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], type.GetElementType(), root, path), i);
                    return a;
                }
                if (Serialization.IsList(type))
                {
                    var l = (IList)Activator.CreateInstance(type);
                    foreach (JsonElement i in items) l.Add(Convert(i, type.GetGenericArguments()[0], root, path));
                    return l;
                }
                if (type.IsValueType)
                {
                    // Vector2/3/4, Color, Color32, Quaternion, Rect...: the constructor with as many numbers.
                    // Extra numbers are dropped ([1,2,0] fills a Vector2).
                    ConstructorInfo c = type.GetConstructors()
                        .Where(x => x.GetParameters().Length <= items.Length && x.GetParameters().All(p => p.ParameterType.IsPrimitive))
                        .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                    if (c != null)
                        return c.Invoke(c.GetParameters().Select((p, i) => System.Convert.ChangeType(items[i].GetDouble(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                }
            }
            if (v.ValueKind == JsonValueKind.Object && !typeof(Object).IsAssignableFrom(type))
            {
                object o = Serialization.New(type);
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root, path);
                return o;
            }
            // A type with an implicit conversion from a number (LayerMask...).
            if (v.ValueKind == JsonValueKind.Number)
            {
                MethodInfo op = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsPrimitive);
                if (op != null) return op.Invoke(null, new[] { System.Convert.ChangeType(v.GetDouble(), op.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
            }
            throw new Exception("Prefab " + path + ": cannot read " + v.GetRawText() + " as " + type.Name);
        }

        // "@path[:Type]" is an object under the prefab root ("@" the root); "res:Path" loads a resource.
        static Object Reference(string s, Type type, GameObject root, string path)
        {
            if (s.StartsWith("res:"))
            {
                Object o = Resources.Load(s.Substring(4), type);
                if (o == null) throw new Exception("Prefab " + path + ": no resource '" + s + "' of type " + type.Name);
                return o;
            }
            if (!s.StartsWith("@")) throw new Exception("Prefab " + path + ": reference '" + s + "' must start with @ or res:");
            string p = s.Substring(1);
            int colon = p.LastIndexOf(':');
            Type want = type;
            if (colon >= 0)
            {
                want = FindType(p.Substring(colon + 1));
                if (want == null) throw new Exception("Prefab " + path + ": unknown type in '" + s + "'");
                p = p.Substring(0, colon);
            }
            Transform t = p.Length == 0 ? root.transform : root.transform.Find(p);
            if (t == null) throw new Exception("Prefab " + path + ": no object at '" + s + "'");
            if (want == typeof(GameObject) || want == typeof(Object)) return t.gameObject;
            Component c = t.GetComponent(want);
            if (c == null) throw new Exception("Prefab " + path + ": no " + want.Name + " on '" + s + "'");
            return c;
        }
    }
}
