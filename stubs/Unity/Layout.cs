// Stand-in for Unity's prefabs: reads a form layout in a text format, one object a
// line, indented two spaces a level: `<name> [: <Component> ... <member>=<value> ...]`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Layout
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>Builds the hierarchy with its root inactive; the caller places and activates it.</summary>
        public static GameObject Load(string path)
        {
            string[] lines = File.ReadAllLines(path);
            List<GameObject> stack = new List<GameObject>();
            GameObject root = null;
            Player.building++;
            try
            {
                foreach (string raw in lines)
                {
                    if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                    int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                    string line = raw.Trim();
                    int colon = line.IndexOf(" :", StringComparison.Ordinal);
                    GameObject go = new GameObject(colon < 0 ? line : line.Substring(0, colon).Trim());
                    if (depth == 0) root = go;
                    else go.transform.SetParent(stack[depth - 1].transform, false);
                    if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(go);
                    if (colon >= 0) Apply(go, line.Substring(colon + 2).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                root.SetActive(false);
            }
            finally
            {
                Player.building--;
            }
            return root;
        }

        private static void Apply(GameObject go, string[] tokens)
        {
            List<object> targets = new List<object>();
            foreach (string token in tokens)
            {
                int eq = token.IndexOf('=');
                if (eq < 0)
                {
                    targets.Add(go.AddComponent(FindType(token)));
                    continue;
                }
                string member = token.Substring(0, eq), value = token.Substring(eq + 1);
                if (member == "active")
                {
                    go.SetActive(bool.Parse(value));
                    continue;
                }
                targets.Add(go.transform);
                if (!targets.Exists(t => Set(t, member, value)))
                    throw new Exception("layout: no member " + member + " on " + go.name);
                targets.Remove(go.transform);
            }
        }

        private static Type FindType(string name)
        {
            if (componentTypes.TryGetValue(name, out Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (Type t in types)
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
            }
            componentTypes[name] = found ?? throw new Exception("layout: no component " + name);
            return found;
        }

        private static bool Set(object target, string member, string value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, flags);
                if (f != null)
                {
                    f.SetValue(target, Parse(f.FieldType, value));
                    return true;
                }
                PropertyInfo p = t.GetProperty(member, flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Parse(p.PropertyType, value));
                    return true;
                }
            }
            return false;
        }

        private static object Parse(Type type, string value)
        {
            string[] parts = value.Split(',');
            float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
            if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
            if (type == typeof(Vector3)) return new Vector3(F(0), F(1), parts.Length > 2 ? F(2) : 0);
            if (type.IsEnum) return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
