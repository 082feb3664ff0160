using UnityEngine;

public class SettingsDifficulty : MonoBehaviour {

public UISlider difficultySlider;

	// Use this for initialization
	void Start () {
	
	}
	
	public void OnEnable()
	{
		// A missing key defaults to 2, which places the slider at 0.5.
		int PlayerDifficulty = PlayerPrefs.GetInt("Difficulty", 2);
		if(PlayerDifficulty == 0)
		{
			difficultySlider.value = 0f;
		}
		else if(PlayerDifficulty == 1)
		{
			difficultySlider.value = 0.25f;
		}
		else if(PlayerDifficulty == 2)
		{
			difficultySlider.value = 0.5f;
		}
		else if(PlayerDifficulty == 3)
		{
			difficultySlider.value = 0.75f;
		}
		else if(PlayerDifficulty >= 4)
		{
			difficultySlider.value = 1f;
		}
	}
	
	public void OnDifficultyChange()
	{
		// Maps the slider to a stored level: 0.25 gives 1, 0.5 gives 2, 0.75 gives 3 and 1.0 gives
		// 5. Above 1.1 nothing is saved and the old value stays.
		if( difficultySlider.value <= 0.1)
		{
			PlayerPrefs.SetInt("Difficulty", 0);
		}
		else if ( difficultySlider.value <= 0.3)
		{
			PlayerPrefs.SetInt("Difficulty", 1);
		}
		else if( difficultySlider.value <= 0.6)
		{
			PlayerPrefs.SetInt("Difficulty", 2);
		}
		else if( difficultySlider.value <= 0.8)
		{
			PlayerPrefs.SetInt("Difficulty", 3);
		}
		else if( difficultySlider.value <= 1.1)
		{
			PlayerPrefs.SetInt("Difficulty", 5);
		}

		
		// Passes the stored value back to GameEventHandler. Without a handler the choice is still
		// saved for later.
		if(GameEventHandler.GE)
			GameEventHandler.GE.SetDifficulty(PlayerPrefs.GetInt("Difficulty", 2));
	}
}
