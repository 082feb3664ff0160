using UnityEngine;

/// <summary>
/// A spawner with a SphereCollider trigger. When Player1 walks into the radius and nothing is out,
/// it brings out its enemy: the despawned unit held in Respawn if there is one, else a new one from
/// the Enemy prefab with a stack worth Leadership. The unit patrols around the spawner and reports
/// back through AIEnemy.spawnEnemy. Once the unit is dead the spawner stays spent, also after a
/// load. PrefabHolderScript.GenericSpawn has no Enemy and only ever brings back a Respawn.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class SpawnEnemy : MonoBehaviour {

	public GameObject Enemy;
	public bool spawned = false;
	// The size of the stack to spawn, as leadership. Example: 900 with a unit worth 300 gives 3
	// units. 0 keeps the prefab's stack.
	public float Leadership = 0.0f;
	// Handed to the spawned unit's CombatStats, so its death counts for that quest. -1 is none.
	public int questNo = -1;
	// Set by AIEnemy.Despawn: the deactivated unit waiting here to come back.
	public GameObject Respawn = null;

	private bool spawnedUnitIsDead = false;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name != "Player1")
		{
			return;
		}
		if (spawned || spawnedUnitIsDead)
		{
			return;
		}
		Spawn();
	}

	private void Spawn()
	{
		GameObject unit = null;
		if (Respawn)
		{
			unit = Respawn;
			Respawn = null;
			unit.transform.position = transform.position;
			unit.SetActive(true);
		}
		else if (Enemy)
		{
			unit = Instantiate(Enemy, transform.position, transform.rotation) as GameObject;

			// Awake has already worked out leadershipPerUnit from the prefab's stats.
			CombatStats newStats = unit.GetComponent<CombatStats>();
			if (Leadership > 0.0f && newStats.leadershipPerUnit > 0.0f)
			{
				int units = (int)(Leadership / newStats.leadershipPerUnit);
				if (units < 1)
				{
					units = 1;
				}
				newStats.ChangeUnits(units);
			}
		}
		else
		{
			// A generic spawner whose unit is gone has nothing to bring out.
			return;
		}

		spawned = true;

		CombatStats stats = unit.GetComponent<CombatStats>();
		if (stats)
		{
			stats.questNo = questNo;
		}

		AIEnemy ai = unit.GetComponent<AIEnemy>();
		if (ai)
		{
			ai.spawnEnemy = this;
			ai.CreateRandomMoveToPoints();
		}
	}

	public void SetSpawnedUnitIsDead(bool dead)
	{
		spawnedUnitIsDead = dead;
	}

	public bool GetSpawnedUnitIsDead()
	{
		return spawnedUnitIsDead;
	}

	/// <summary>
	/// Called by SaveLoadManager after the saved values are set. A spawner saved with a dead unit
	/// counts as spawned and holds nothing to bring back, so it spawns nothing again.
	/// </summary>
	public void OnLoaded()
	{
		if (spawnedUnitIsDead)
		{
			Respawn = null;
		}
	}
}
