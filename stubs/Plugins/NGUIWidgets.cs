// Stand-in for the NGUI widget kit (a bought plug-in): the widgets the game's scripts touch,
// written from what they call. Nothing is drawn; each widget only keeps its state, so the host
// and the tests can read and set it. Setting a value runs no event handler (the host calls those).
using UnityEngine;

/// <summary>A text label; nothing is drawn.</summary>
public class UILabel : MonoBehaviour
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

/// <summary>A sprite from an atlas, known by its name.</summary>
public class UISprite : MonoBehaviour
{
    [SerializeField] string mSpriteName = "";

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

/// <summary>A slider (also a progress bar): value from 0 to 1.</summary>
public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Snap(Mathf.Clamp(value, 0f, 1f)); }
    }

    protected virtual float Snap(float v) { return v; }
}

/// <summary>A scroll bar: a slider whose value snaps to numberOfSteps evenly spaced steps
/// (0 or 1 step: no snapping).</summary>
public class UIScrollBar : UISlider
{
    [SerializeField] int mSteps = 0;

    public int numberOfSteps
    {
        get { return mSteps; }
        set { mSteps = value; this.value = this.value; }
    }

    protected override float Snap(float v)
    {
        if (mSteps < 2) return v;
        return (float)System.Math.Round(v * (mSteps - 1), System.MidpointRounding.AwayFromZero) / (mSteps - 1);
    }
}

/// <summary>A check box. Toggles of the same group (not 0) are radio buttons: turning one on
/// turns the other enabled ones off, as in the inspector setting of the plug-in.</summary>
public class UIToggle : MonoBehaviour
{
    public int group = 0;
    [SerializeField] bool mValue = false;

    static readonly System.Collections.Generic.List<UIToggle> enabledToggles =
        new System.Collections.Generic.List<UIToggle>();

    public bool value
    {
        get { return mValue; }
        set
        {
            mValue = value;
            if (!value || group == 0) return;
            enabledToggles.RemoveAll(t => !t);
            foreach (UIToggle other in enabledToggles)
                if (other != this && other && other.group == group) other.mValue = false;
        }
    }

    void OnEnable() { enabledToggles.Add(this); }
    void OnDisable() { enabledToggles.Remove(this); }
}
