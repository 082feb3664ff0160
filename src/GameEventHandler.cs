using UnityEngine;

/// <summary>
/// Sits on "Godject" and holds the game-wide state: the difficulty, the level index that saves
/// compare against, the Inventory, and the left click that a HUD button has already used.
/// Godject is kept across scene loads by Party, so only the first handler becomes GE; the copy
/// in a reloaded scene is destroyed with its Godject.
/// </summary>
public class GameEventHandler : MonoBehaviour {

	public static GameEventHandler GE;

	// Set by every HUD button's OnClick. Update hands it to MouseSelection so the same click does
	// not also start an attack, then clears it.
	[HideInInspector] public bool LeftButtonHandled = false;

	public Inventory inventory;
	public MouseSelection mouseSelection;

	// Scene index of the level being played. SaveLoadManager saves it and sets it before loading
	// another level, and so does NewLevelTrigger.
	[HideInInspector] public int LoadedLevel = 0;

	private int difficulty = (int)PrefKeys.DIFFICULTY.NORMAL;

	void Awake()
	{
		if (GE == null)
		{
			GE = this;
			// The difficulty button on the title page stored this before the level loaded.
			difficulty = PlayerPrefs.GetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.NORMAL);
		}
	}

	void Start()
	{
		if (GE != this)
		{
			return;
		}
		// loadedLevel is only right once the scene has finished loading, so it is read here.
		LoadedLevel = Application.loadedLevel;

		if (!inventory)
		{
			inventory = Inventory.Inv;
		}
		if (!mouseSelection)
		{
			mouseSelection = GetComponent<MouseSelection>();
		}
	}

	void Update()
	{
		// Runs before MouseSelection's LateUpdate, so the click is ignored in the same frame.
		if (LeftButtonHandled)
		{
			if (mouseSelection)
			{
				mouseSelection.IgnoreNextLeftClick();
			}
			else
			{
				Debug.Log("GameEventHandler has no MouseSelection to pass the handled click to");
			}
			LeftButtonHandled = false;
		}
	}

	public void SetDifficulty(int newDifficulty)
	{
		difficulty = newDifficulty;
	}

	/// <summary>
	/// Kill gold and experience are divided by this. NORMAL gives 1, each step adds 0.25: CASUAL
	/// 0.5 (double rewards), EASY 0.75, HARD 1.25, IMPOSSIBLENOLOSS 1.75.
	/// </summary>
	public float GetDifficultyMultipler()
	{
		return 1.0f + (difficulty - (int)PrefKeys.DIFFICULTY.NORMAL) * 0.25f;
	}

	/// <summary>
	/// True while the Fire2 button is held; Summon then queues an attack instead of summoning.
	/// </summary>
	public bool GetFire2()
	{
		return Input.GetButton("Fire2");
	}
}
