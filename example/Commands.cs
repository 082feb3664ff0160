/*
 * Runs each typed line by splitting it into words and switching on the first word. Commands act
 * through Input setters, SendMessage, reparenting and component values, and the engine advances
 * the frames. Run catches any exception a command raises and prints it, so the session continues.
 * Do returns false only for malformed arguments; a missing object is reported by Find and still
 * counts as handled. Show reads a dotted member chain by reflection and prints it through Format.
 * Time passes only in wait and key, in fixed steps of FrameTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs one typed line (see the README's table of typed lines): it does what the engine and NGUI would deliver for it.
/// Every line that cannot be done prints why; an exception thrown by a script is printed, as the
/// engine logs it, and the session goes on.
/// </summary>
public class Commands
{
    /// <summary>
    /// Every frame stepped by Frames lasts this long, so wait converts seconds at 30 frames per
    /// second.
    /// </summary>
    const float FrameTime = 1f / 30f;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// DeclaredOnly, together with the base-type loop in TryMember, finds each member on the type
    /// that declares it, including private members of base classes.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
        | BindingFlags.Static | BindingFlags.DeclaredOnly;

    /// <summary>Runs the line; false once the session ends (quit or Application.Quit).</summary>
    public bool Run(string line)
    {
        string[] w = Split(line.Trim());
        // Blank lines and lines starting with # do nothing but still report whether an earlier
        // Application.Quit ended the session.
        if (w.Length == 0 || w[0].StartsWith("#")) return !Engine.QuitRequested;
        if (w[0] == "quit") return false;
        try
        {
            if (!Do(w)) Engine.Print("bad arguments: " + line.Trim());
        }
        catch (Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // The loop above strips reflection's TargetInvocationException wrappers, so the
            // script's own exception type and message are printed.
            Engine.Print("exception in '" + line.Trim() + "': " + e.GetType().Name + ": " + e.Message);
        }
        return !Engine.QuitRequested;
    }

    /// <summary>Does one command; false means its arguments were wrong.</summary>
    bool Do(string[] w)
    {
        GameObject go;
        switch (w[0])
        {
            case "wait":
                if (w.Length != 2 || !float.TryParse(w[1], NumberStyles.Float, Inv, out float s) || s < 0) return false;
                // Seconds are rounded to whole frames with at least one frame: 0.1 gives
                // round(3.0) = 3 frames, and 0.01 rounds to 0, which is raised to 1.
                Frames(Math.Max(1, (int)Math.Round(s / FrameTime)));
                return true;
            case "click":
                // A missing object still returns true because Find has already printed why.
                if (w.Length == 2 && (go = Find(w[1])) != null) Send(go, "OnClick", null);
                return w.Length == 2;
            case "call":
                if (w.Length < 3) return false;
                // Everything after the method name is joined back into one string and typed by
                // Arg: "call X M 3" sends the int 3, and "call X M hello world" sends "hello
                // world".
                if ((go = Find(w[1])) != null) Send(go, w[2], w.Length > 3 ? Arg(string.Join(" ", w.Skip(3))) : null);
                return true;
            case "set":
                if (w.Length != 3) return false;
                // A missing object counts as handled; only a value the slider or toggle cannot
                // take is reported as bad arguments.
                return (go = Find(w[1])) == null || SetValue(go, w[1], w[2]);
            case "drag":
                if (w.Length != 3) return false;
                // The slot is looked up before the dragged object is tested, so each missing name
                // gets its own message.
                GameObject slot = Find(w[2]);
                if ((go = Find(w[1])) == null || slot == null) return true;
                // The object is reparented before OnDragEnd, so the handler already sees the new
                // slot as its parent.
                go.transform.parent = slot.transform;
                Send(go, "OnDragEnd", null);
                return true;
            case "key":
                if (w.Length != 2 || !Press(w[1], true)) return false;
                // The key is down for one frame and up for the next, so scripts polling Input see
                // both the press and the release.
                Frames(1);
                Press(w[1], false);
                Frames(1);
                return true;
            case "hold":
            case "release":
                return w.Length == 2 && Press(w[1], w[0] == "hold");
            case "axis":
                // The last word is the value and the words between form the axis name: "axis Mouse
                // X 0.5" sets "Mouse X" to 0.5.
                if (w.Length < 3 || !float.TryParse(w[w.Length - 1], NumberStyles.Float, Inv, out float v)) return false;
                Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), v);
                return true;
            case "point":
                if (w.Length != 2) return false;
                if ((go = Find(w[1])) == null) return true;
                if (Camera.main == null) { Engine.Print("no main camera to point with"); return true; }
                // Aims at the highest point of the object (up to 2 units above its feet) that the camera sees unblocked.
                Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
                // Tries heights 2, 1.75, … 0, nine in all, highest first; if no ray reaches the
                // object, the aim stays on its feet.
                for (float up = 2f; up >= 0f; up -= 0.25f)
                {
                    Vector3 screen = Camera.main.WorldToScreenPoint(go.transform.position + Vector3.up * up);
                    RaycastHit hit;
                    if (!Physics.Raycast(Camera.main.ScreenPointToRay(screen), out hit)) continue;
                    Transform t = hit.transform;
                    while (t != null && t != go.transform) t = t.parent;
                    if (t != null) { Input.mousePosition = screen; break; }
                }
                return true;
            case "show":
                if (w.Length != 2 && w.Length != 3) return false;
                if ((go = Find(w[1])) != null) Show(go, w[1], w.Length == 3 ? w[2] : null);
                return true;
            default:
                Engine.Print("unknown command: " + w[0]);
                return true;
        }
    }

    /// <summary>
    /// Stops early once a script has requested quit.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame(FrameTime); }

    /// <summary>Words of the line; "double quotes" keep spaces inside one word.</summary>
    static string[] Split(string line)
    {
        var words = new List<string>();
        for (int i = 0; i < line.Length;)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            int end;
            // A quoted word ends at the next quote; `"a b" c` gives ["a b", "c"]. A quote without
            // a closing quote falls through and becomes part of a plain word.
            if (line[i] == '"' && (end = line.IndexOf('"', i + 1)) > 0) { words.Add(line.Substring(i + 1, end - i - 1)); i = end + 1; continue; }
            for (end = i; end < line.Length && !char.IsWhiteSpace(line[end]); end++) { }
            words.Add(line.Substring(i, end - i));
            i = end;
        }
        return words.ToArray();
    }

    static object Arg(string a)
    {
        // Int is tried before float, so "3" arrives as an int and "3.5" as a float; only lowercase
        // true and false become bools.
        if (int.TryParse(a, NumberStyles.Integer, Inv, out int i)) return i;
        if (float.TryParse(a, NumberStyles.Float, Inv, out float f)) return f;
        if (a == "true" || a == "false") return a == "true";
        return a;
    }

    /// <summary>"name" or "name/child/child": active objects first, then inactive ones.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // The active pass runs first, so an active match wins over an inactive object with the
        // same path.
        foreach (bool inactive in new[] { false, true })
            foreach (GameObject go in Engine.AllObjects(inactive))
                if (go.name == parts[0])
                {
                    // Walk starts at part 1 because the root already matched part 0.
                    Transform t = Walk(go.transform, parts, 1, inactive);
                    if (t != null) return t.gameObject;
                }
        Engine.Print("no such object: " + path);
        return null;
    }

    static Transform Walk(Transform t, string[] parts, int i, bool inactive)
    {
        // Depth-first: if one branch fails, the search goes on with later siblings of the same
        // name.
        if (i == parts.Length) return t;
        for (int c = 0; c < t.childCount; c++)
        {
            Transform ch = t.GetChild(c);
            // In the active pass, inactive children are skipped.
            if (ch.gameObject.name != parts[i] || !(inactive || ch.gameObject.activeInHierarchy)) continue;
            Transform found = Walk(ch, parts, i + 1, inactive);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>SendMessage; the engine prints a line when no script of the object answers.</summary>
    static void Send(GameObject go, string method, object arg)
    {
        // With no argument, the overload without a value is used.
        if (arg == null) go.SendMessage(method);
        else go.SendMessage(method, arg);
    }

    /// <summary>Sets a slider's (a scroll bar is one too) or toggle's value as the user would, without its handler.</summary>
    static bool SetValue(GameObject go, string path, string value)
    {
        bool isFloat = float.TryParse(value, NumberStyles.Float, Inv, out float f);
        UISlider slider = go.GetComponent<UISlider>();
        UIToggle toggle = go.GetComponent<UIToggle>();
        // When an object has both components, the slider takes precedence. A missing component is
        // printed but still returns true.
        if (slider != null) { if (!isFloat) return false; slider.value = f; }
        else if (toggle != null) { if (value != "true" && value != "false") return false; toggle.value = value == "true"; }
        else Engine.Print("no slider, scroll bar or toggle on " + path);
        return true;
    }

    static bool Press(string key, bool down)
    {
        // Only Mouse0 to Mouse2 map to mouse buttons 0–2.
        if (key.Length == 6 && key.StartsWith("Mouse") && key[5] >= '0' && key[5] <= '2') Input.SetMouseButton(key[5] - '0', down);
        else if (key == "Jump" || key == "Fire2") Input.SetButton(key, down);
        else if (key.Length == 1 && char.IsDigit(key[0])) Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + key), down);
        else if (!char.IsDigit(key[0]) && Enum.TryParse(key, true, out KeyCode code)) Input.SetKey(code, down);
        else return false;
        return true;
    }

    /// <summary>The object's active flag and position, or one member's value ("Component.member[.member]").</summary>
    static void Show(GameObject go, string path, string member)
    {
        if (member == null)
        {
            // The own flag is shown only when it differs from activeInHierarchy, which happens
            // when a parent is inactive.
            string self = go.activeSelf != go.activeInHierarchy ? " (own flag " + go.activeSelf + ")" : "";
            Engine.Print(path + ": active " + go.activeInHierarchy + self + ", position " + Format(go.transform.position, 0));
            return;
        }
        string[] names = member.Split('.');
        // Components match by their own or any base type's name, so "Collider.enabled" finds a
        // BoxCollider. The null check skips missing script slots.
        object obj = names[0] == "GameObject" ? go : (object)go.GetComponents<Component>().FirstOrDefault(c => c != null && IsNamed(c.GetType(), names[0]));
        if (obj == null) { Engine.Print("no component " + names[0] + " on " + path); return; }
        for (int i = 1; i < names.Length; i++)
        {
            // A null reached partway stops the walk and names the member it could not reach.
            if (obj == null) { Engine.Print(path + " " + member + ": null before " + names[i]); return; }
            if (!TryMember(obj, names[i], out obj)) { Engine.Print("no member " + names[i] + " in " + names[0]); return; }
        }
        Engine.Print(path + " " + member + " = " + Format(obj, 0));
    }

    static bool IsNamed(Type t, string name) => t != null && (t.Name == name || IsNamed(t.BaseType, name));

    static bool TryMember(object obj, string name, out object value)
    {
        // At each level, from the derived type up, fields are tried before properties. Indexers
        // and write-only properties are skipped.
        for (Type t = obj.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members);
            if (f != null) { value = f.GetValue(obj); return true; }
            PropertyInfo p = t.GetProperty(name, Members);
            if (p != null && p.GetIndexParameters().Length == 0 && p.CanRead) { value = p.GetValue(obj); return true; }
        }
        value = null;
        return false;
    }

    /// <summary>Invariant text of a value: objects by name, lists as their items, the game's own plain classes as their fields.</summary>
    static string Format(object v, int depth)
    {
        // A destroyed Unity object compares false, so it prints as "null" rather than by its name.
        if (v == null || (v is UnityEngine.Object o && !o)) return "null";
        if (v is UnityEngine.Object uo) return uo.name;
        if (v is string s) return s;
        // (1, 0, 2.5) prints as "(1.00, 0.00, 2.50)".
        if (v is Vector3 p) return "(" + string.Join(", ", new[] { p.x, p.y, p.z }.Select(x => x.ToString("0.00", Inv))) + ")";
        // Numbers and enums use the invariant culture, so 0.5 always prints with a dot.
        if (v is IFormattable fm) return fm.ToString(null, Inv);
        // Strings are handled above, so they are never split into characters. Items nest one level
        // deeper.
        if (v is IEnumerable list) return "[" + string.Join(", ", list.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
        Type t = v.GetType();
        // Types with no namespace are expanded into their public instance fields down to depth 3;
        // anything deeper falls back to ToString.
        if (t.Namespace == null && depth < 3)
            return "{" + string.Join(", ", t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
        return v.ToString();
    }
}
