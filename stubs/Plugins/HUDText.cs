// Stand-in for the HUDText add-on of the NGUI widget kit (a bought plug-in): floating combat text,
// written from what the game's scripts call. Nothing floats on screen: each text is kept in
// `entries` and printed as "HUDText <name>: <text>", the name of the object it floats over
// (its topmost parent, e.g. the unit whose HUD panel holds it).
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public class Entry
    {
        public string text;
        public Color color;
        public float stayDuration;
    }

    /// <summary>Every text shown by this HUDText, oldest first.</summary>
    [System.NonSerialized] public List<Entry> entries = new List<Entry>();

    /// <summary>Shows obj: a number as a signed whole number ("-12", "+5"; a zero is not shown),
    /// anything else as its text.</summary>
    public void Add(object obj, Color c, float stayDuration)
    {
        string text;
        if (obj is float || obj is int || obj is double)
        {
            long n = (long)System.Math.Round(System.Convert.ToDouble(obj), System.MidpointRounding.AwayFromZero);
            if (n == 0) return;
            text = n > 0 ? "+" + n : n.ToString();
        }
        else
        {
            text = obj == null ? "" : obj.ToString();
        }
        entries.Add(new Entry { text = text, color = c, stayDuration = stayDuration });
        Transform top = transform;
        while (top.parent) top = top.parent;
        Engine.Print("HUDText " + top.name + ": " + text);
    }
}
