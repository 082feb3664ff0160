using UnityEngine;

/// <summary>
/// Sits on the scene object "PrefabHolder" and hands out the shared prefabs: the selection ring,
/// the shield break and purge effects, and an empty spawner for creatures that despawn without
/// one.
/// </summary>
public class PrefabHolderScript : MonoBehaviour {

	public GameObject Selector;
	public GameObject ShieldBreak;
	public GameObject Purge;
	public GameObject GenericSpawn;
}
