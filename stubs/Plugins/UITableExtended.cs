// Stand-in for the game's table widget built on the NGUI widget kit (a bought plug-in), written
// from what the game's scripts do with it: enabling it lays its children out, then it turns itself
// off again, so the next `enabled = true` lays them out anew (QuestManager does that after
// changing the quest texts).
using UnityEngine;

public class UITableExtended : MonoBehaviour
{
    /// <summary>Height of one text line of a child's UILabel; a child without a label counts one line.</summary>
    public float lineHeight = 20f;
    /// <summary>Space between two children.</summary>
    public float padding = 4f;

    void OnEnable() { Reposition(); }

    void LateUpdate() { enabled = false; }

    /// <summary>Puts the active children in one column, top down, in their order, each as tall as
    /// its label's lines.</summary>
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(0f, -y, 0f);
            UILabel label = child.GetComponent<UILabel>();
            int lines = label ? label.text.Split('\n').Length : 1;
            y += lines * lineHeight + padding;
        }
    }
}
