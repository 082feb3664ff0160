using UnityEngine;

/// <summary>
/// A portal to another level. The scene leaves it disabled and its guardian's CombatStats enables
/// it on death ("Guardian down! Portal opened."). After that Player1 walking in takes the party to
/// levelToLoad, placed at "StartPosition".
/// </summary>
public class NewLevelTrigger : MonoBehaviour {

	public int levelToLoad = 2;

	void OnTriggerEnter(Collider other)
	{
		// Trigger messages still reach a disabled script, so a closed portal checks for itself.
		if (!enabled)
		{
			return;
		}
		if (other.gameObject.name != "Player1")
		{
			return;
		}
		// Once is enough; the scene and this portal go away with the load.
		enabled = false;

		SaveLoadManager.SLManager.PreLeveLoad(SaveLoadManager.LOADTYPES.TRANSITION_TO_NEW_LEVEL);
		GameEventHandler.GE.LoadedLevel = levelToLoad;
		Application.LoadLevel(levelToLoad);

		// The player and the party survive the load. The player (or its steed) is put at
		// StartPosition once the new scene is in; the followers teleport to it when left far
		// behind.
		ThirdPersonControllercs tpc = other.gameObject.GetComponent<ThirdPersonControllercs>();
		tpc.StartWaitForPositionCharacter("StartPosition");
	}
}
