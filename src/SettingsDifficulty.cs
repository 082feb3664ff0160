/*
 * Links a difficulty slider to the difficulty stored in PlayerPrefs. OnEnable moves the slider to
 * the stored level, and OnDifficultyChange stores the level for the slider's position and passes
 * it to GameEventHandler.GE.
 */
using UnityEngine;

public class SettingsDifficulty : MonoBehaviour {

public UISlider difficultySlider;

	// Use this for initialization
	void Start () {
	
	}
	
	public void OnEnable()
	{
		// A missing key reads as NORMAL, which places the slider at 0.5.
		int PlayerDifficulty = PlayerPrefs.GetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.NORMAL);
		if(PlayerDifficulty == (int)PrefKeys.DIFFICULTY.CASUAL)
		{
			difficultySlider.value = 0f;
		}
		else if(PlayerDifficulty == (int)PrefKeys.DIFFICULTY.EASY)
		{
			difficultySlider.value = 0.25f;
		}
		else if(PlayerDifficulty == (int)PrefKeys.DIFFICULTY.NORMAL)
		{
			difficultySlider.value = 0.5f;
		}
		else if(PlayerDifficulty == (int)PrefKeys.DIFFICULTY.HARD)
		{
			difficultySlider.value = 0.75f;
		}
		else if(PlayerDifficulty >= (int)PrefKeys.DIFFICULTY.IMPOSSIBLE)
		{
			difficultySlider.value = 1f;
		}
	}
	
	public void OnDifficultyChange()
	{
		// The bands are: up to 0.1 casual, up to 0.3 easy, up to 0.6 normal, up to 0.8 hard, and
		// up to 1.1 IMPOSSIBLENOLOSS. The quarter steps set in OnEnable each fall inside their
		// matching band; for example, 0.25 stores EASY.
		if( difficultySlider.value <= 0.1)
		{
			PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.CASUAL);
		}
		else if ( difficultySlider.value <= 0.3)
		{
			PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.EASY);
		}
		else if( difficultySlider.value <= 0.6)
		{
			PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.NORMAL);
		}
		else if( difficultySlider.value <= 0.8)
		{
			PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.HARD);
		}
		else if( difficultySlider.value <= 1.1)
		{
			PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.IMPOSSIBLENOLOSS);
		}

		
		// The value is read back from PlayerPrefs rather than passed directly, and is only
		// forwarded when the GameEventHandler instance exists.
		if(GameEventHandler.GE)
			GameEventHandler.GE.SetDifficulty(PlayerPrefs.GetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.NORMAL));
	}
}
