// Stand-in for the NGUI widget kit's tooltip (a bought plug-in, with the game's own SetmInstance
// added), written from what the game's scripts call. One tooltip is the current one; ShowText
// puts a text on it (and on the first UILabel on or under it), or hides it with null.
// The tooltip's object stays active either way, so GameObject.Find("Tooltip") keeps finding it.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
    static UITooltip mInstance;

    /// <summary>The text shown now; null while hidden.</summary>
    [System.NonSerialized] public string shownText;

    void Awake() { mInstance = this; }

    void OnDestroy() { if (mInstance == this) mInstance = null; }

    /// <summary>Makes this tooltip the current one (after a load or restart).</summary>
    public void SetmInstance() { mInstance = this; }

    /// <summary>Shows the text on the current tooltip; null hides it. No current tooltip: nothing.</summary>
    public static void ShowText(string text)
    {
        if (!mInstance) return;
        mInstance.shownText = text;
        UILabel[] labels = mInstance.gameObject.GetComponentsInChildren<UILabel>();
        if (labels.Length > 0) labels[0].text = text ?? "";
        Engine.Print(text == null ? "Tooltip hidden" : "Tooltip: " + text);
    }
}
