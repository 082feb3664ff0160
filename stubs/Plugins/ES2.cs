// Stand-in for Easy Save 2 (a bought plug-in), written from what the game's scripts call.
// "file?tag=name": each file (a path under Application.persistentDataPath, or an absolute path)
// holds many tagged values. Save rewrites the whole file at once; Load reads it back; loading from
// a missing file or a missing tag throws, as the plug-in does.
// The file is plain text (UTF-8): a first comment line, then one line per tag, in the order the
// tags were first saved:   tag <TAB> type <TAB> value
//   int, float, bool: invariant culture ("1.5", "True"); string: with \\ \t \n \r escaped;
//   Transform: position x y z ; rotation x y z w ; localScale x y z  (world position and rotation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class ES2
{
    const string Header = "# Easy Save 2 stand-in file. One tag a line: tag<TAB>type<TAB>value";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Save<T>(T param, string identifier)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        List<string[]> lines = File.Exists(path) ? Read(path) : new List<string[]>();
        string[] line = { tag, TypeName(typeof(T)), Write(param) };
        int i = lines.FindIndex(l => l[0] == tag);
        if (i >= 0) lines[i] = line; else lines.Add(line);

        StringBuilder sb = new StringBuilder(Header).Append('\n');
        foreach (string[] l in lines)
            sb.Append(Escape(l[0])).Append('\t').Append(l[1]).Append('\t').Append(l[2]).Append('\n');
        string dir = Path.GetDirectoryName(path);
        if (dir != "") Directory.CreateDirectory(dir);
        File.WriteAllText(path, sb.ToString());
    }

    public static T Load<T>(string identifier)
    {
        if (typeof(T) == typeof(Transform))
            throw new NotSupportedException("ES2 stand-in: load a Transform into an existing one: Load<Transform>(identifier, transform)");
        return (T)Parse(Find(identifier, typeof(T)), typeof(T));
    }

    /// <summary>Loads a saved Transform into an existing one: position, rotation and localScale.</summary>
    public static void Load<T>(string identifier, T c) where T : Transform
    {
        string[] parts = Find(identifier, typeof(Transform)).Split(';');
        c.position = V3(parts[0]);
        float[] r = Floats(parts[1]);
        c.rotation = new Quaternion(r[0], r[1], r[2], r[3]);
        c.localScale = V3(parts[2]);
    }

    /// <summary>The file exists.</summary>
    public static bool Exists(string file)
    {
        return File.Exists(Path.Combine(Application.persistentDataPath, file));
    }

    // "file?tag=name" -> full path and tag.
    static void Split(string identifier, out string path, out string tag)
    {
        int q = identifier.IndexOf("?tag=", StringComparison.Ordinal);
        if (q < 0 || q + 5 == identifier.Length)
            throw new ArgumentException("ES2 stand-in: no ?tag= in \"" + identifier + "\"");
        tag = identifier.Substring(q + 5);
        path = Path.Combine(Application.persistentDataPath, identifier.Substring(0, q));
    }

    static List<string[]> Read(string path)
    {
        List<string[]> lines = new List<string[]>();
        foreach (string l in File.ReadAllLines(path))
        {
            if (l.Length == 0 || l[0] == '#') continue;
            string[] f = l.Split('\t');
            if (f.Length != 3) throw new FormatException("ES2 stand-in: bad line in " + path + ": " + l);
            f[0] = Unescape(f[0]);
            lines.Add(f);
        }
        return lines;
    }

    // The stored value text of that tag, checked against the type asked for.
    static string Find(string identifier, Type type)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        if (!File.Exists(path))
            throw new FileNotFoundException("ES2 stand-in: no file \"" + path + "\" (loading \"" + identifier + "\")", path);
        string[] line = Read(path).Find(l => l[0] == tag);
        if (line == null)
            throw new KeyNotFoundException("ES2 stand-in: no tag \"" + tag + "\" in \"" + path + "\"");
        if (line[1] != TypeName(type))
            throw new InvalidCastException("ES2 stand-in: tag \"" + tag + "\" holds a " + line[1] + ", not a " + TypeName(type));
        return line[2];
    }

    static string TypeName(Type t)
    {
        if (t == typeof(int)) return "int";
        if (t == typeof(float)) return "float";
        if (t == typeof(bool)) return "bool";
        if (t == typeof(string)) return "string";
        if (t == typeof(Transform)) return "Transform";
        throw new NotSupportedException("ES2 stand-in: cannot save or load a " + t.Name);
    }

    static string Write(object v)
    {
        if (v is float) return ((float)v).ToString("R", Inv);
        if (v is int) return ((int)v).ToString(Inv);
        if (v is bool) return (bool)v ? "True" : "False";
        Transform t = v as Transform;
        if (t != null)
        {
            Quaternion r = t.rotation;
            return V3(t.position) + ";" + string.Join(" ", F(r.x), F(r.y), F(r.z), F(r.w)) + ";" + V3(t.localScale);
        }
        return Escape((string)v ?? "");   // a null string is saved as ""
    }

    static object Parse(string s, Type t)
    {
        if (t == typeof(int)) return int.Parse(s, Inv);
        if (t == typeof(float)) return float.Parse(s, Inv);
        if (t == typeof(bool)) return bool.Parse(s);
        return Unescape(s);
    }

    static string F(float f) { return f.ToString("R", Inv); }
    static string V3(Vector3 v) { return F(v.x) + " " + F(v.y) + " " + F(v.z); }
    static float[] Floats(string s)
    {
        return Array.ConvertAll(s.Split(' ', StringSplitOptions.RemoveEmptyEntries), p => float.Parse(p, Inv));
    }
    static Vector3 V3(string s) { float[] f = Floats(s); return new Vector3(f[0], f[1], f[2]); }

    static string Escape(string s)
    {
        return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    static string Unescape(string s)
    {
        if (s.IndexOf('\\') < 0) return s;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            else sb.Append(c);
        }
        return sb.ToString();
    }
}
