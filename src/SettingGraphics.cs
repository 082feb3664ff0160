/*
 * Syncs and applies graphics quality through toggles tagged GraphicsQualityToggle, whose
 * GameObject names are quality level numbers. OnEnable checks the toggle for the current level,
 * and OnApplyGraphics sets the level from the checked toggle.
 */
using UnityEngine;

public class SettingGraphics : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void OnEnable()
	{
		// During the first 1.5 seconds after a level loads, this check is skipped and the toggles
		// are left as they are.
		if(Time.timeSinceLevelLoad > 1.5f)
		{
		int currentQuality = QualitySettings.GetQualityLevel();
		GameObject[] gos = GameObject.FindGameObjectsWithTag("GraphicsQualityToggle");
		foreach(GameObject go in gos)
		{
			UIToggle ut = go.GetComponent<UIToggle>();
			if(ut)
			{
				// Toggle names must parse as integers, since Convert.ToInt32 throws
				// FormatException otherwise; a toggle named 2 stands for quality level 2.
				int quality = System.Convert.ToInt32(ut.gameObject.name);
				if(quality == currentQuality)
				{
					ut.value = true;
				}
			}
		}
		}
	}

	public void OnApplyGraphics()
	{
		GameObject go = GameObject.Find("LevelSettings");
		LevelSettings ls = null;
		if(go)
			ls = go.GetComponent<LevelSettings>();
		GameObject[] gos = GameObject.FindGameObjectsWithTag("GraphicsQualityToggle");
		foreach(GameObject toggleGO in gos)
		{
			UIToggle ut= toggleGO.GetComponent<UIToggle>();
			if(ut)
			{
				// Each checked toggle applies its level in turn, so if several are checked the
				// last one found wins. LevelSettings, when present, then adjusts features to the
				// new level.
				if(ut.value)
				{
				int quality = System.Convert.ToInt32(ut.gameObject.name);
				QualitySettings.SetQualityLevel(quality); 
				if(ls)
					ls.SetFeaturesFromQuality();
				}
			}
		}
	}
}
