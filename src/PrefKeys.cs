/*
 * Names the PlayerPrefs key and the difficulty levels that the menu stores as integers.
 */
using UnityEngine;

public class PrefKeys : MonoBehaviour 
{
    public const string DIFFICULTY_KEY = "Difficulty";
    /// <summary>
    /// Saved by position, so HARD is stored as 3; reordering would change what saved values mean.
    /// </summary>
    public enum DIFFICULTY
    {
        CASUAL,
        EASY,
        NORMAL,
        HARD,
        IMPOSSIBLE,
        IMPOSSIBLENOLOSS,
        IMPOSSIBLENOLOSSTIME,
    }
}
