using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the scene object "LevelSettings". It knows the level's sub levels (dungeons and rooms
/// inside the same scene) and its optional features that only show at higher graphics quality.
/// </summary>
public class LevelSettings : MonoBehaviour {

	/// <summary>
	/// An optional feature of the level, shown only at minQuality or above.
	/// </summary>
	[System.Serializable]
	public class QualityFeature
	{
		public GameObject feature;
		public int minQuality = 0;
	}

	// 0 is the main area; other values are sub levels.
	public int currentSubLevel = 0;
	// Where the party arrives in each sub level, by number. Entry 0 is the main area.
	public List<Transform> subLevelEntrances = new List<Transform>();
	public List<QualityFeature> features = new List<QualityFeature>();

	void Start()
	{
		SetFeaturesFromQuality();
	}

	/// <summary>
	/// Moves the player (with the steed when mounted) to that sub level's entrance and brings the
	/// party along. Steeds cannot go into a sub level, so the player gets off first.
	/// </summary>
	public void EnterRoom(int subLevel)
	{
		if (subLevel < 0 || subLevel >= subLevelEntrances.Count || !subLevelEntrances[subLevel])
		{
			Debug.Log("LevelSettings has no entrance for sub level " + subLevel);
			return;
		}

		currentSubLevel = subLevel;

		Party party = Party.party;
		ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();
		if (currentSubLevel != 0)
		{
			tpc.UnMount();
		}

		Transform trans = tpc.transform;
		// A mounted rider is parented to the steed, so the steed is the one moved.
		if (tpc.mounted && tpc.Steed)
		{
			trans = tpc.Steed.transform;
		}
		Transform entrance = subLevelEntrances[subLevel];
		trans.position = entrance.position;
		trans.rotation = entrance.rotation;

		party.ComeToMe(null);
	}

	/// <summary>
	/// No mounting inside a sub level.
	/// </summary>
	public bool CanMount()
	{
		return currentSubLevel == 0;
	}

	/// <summary>
	/// Turns each optional feature on when the current quality level is at least its minQuality,
	/// and off otherwise.
	/// </summary>
	public void SetFeaturesFromQuality()
	{
		int quality = QualitySettings.GetQualityLevel();
		foreach (QualityFeature qf in features)
		{
			if (qf.feature)
			{
				qf.feature.SetActive(quality >= qf.minQuality);
			}
		}
	}
}
