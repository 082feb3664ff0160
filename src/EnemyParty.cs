using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on "Godject" and keeps the enemies that are in combat with the party. An enemy joins when
/// it wakes and leaves when it dies or despawns; combat ends once none of them is alive.
/// </summary>
public class EnemyParty : MonoBehaviour {

	public List<GameObject> Enemies = new List<GameObject>();

	private const float TAUNTTIME = 3.0f;

	public void AddToEnemyList(GameObject enemy)
	{
		if (!Enemies.Contains(enemy))
		{
			Enemies.Add(enemy);
		}
	}

	public void RemoveEnemy(GameObject enemy)
	{
		Enemies.Remove(enemy);
	}

	/// <summary>
	/// Destroyed entries are dropped first. An empty list counts as all dead.
	/// </summary>
	public bool AllEnemiesDead()
	{
		Enemies.RemoveAll(e => e == null);
		foreach (GameObject enemy in Enemies)
		{
			if (IsAliveEnemy(enemy))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The nearest enemy that is still alive, or null when there is none.
	/// </summary>
	public GameObject FindNearestEnemy(Vector3 position)
	{
		GameObject nearest = null;
		float near = float.MaxValue;
		foreach (GameObject enemy in Enemies)
		{
			if (!IsAliveEnemy(enemy))
			{
				continue;
			}
			float dist = Vector3.Distance(position, enemy.transform.position);
			if (dist < near)
			{
				near = dist;
				nearest = enemy;
			}
		}
		return nearest;
	}

	/// <summary>
	/// damage is negative. Every living enemy within range takes it as magic damage, with a copy
	/// of particleEffect (if any) parented to it. Works on a copy of the list, because a kill
	/// removes the enemy from it.
	/// </summary>
	public void AOEDamage(float damage, Vector3 pos, float range, GameObject particleEffect)
	{
		List<GameObject> inRange = FindEnemiesInRange(pos, range);
		foreach (GameObject enemy in inRange)
		{
			if (particleEffect)
			{
				GameObject newGo = Instantiate(particleEffect, enemy.transform.position, enemy.transform.rotation) as GameObject;
				if (newGo)
				{
					newGo.transform.parent = enemy.transform;
				}
			}

			CombatStats cStats = enemy.GetComponent<CombatStats>();
			cStats.ChangeHealth(damage, DAMAGETYPE.MAGIC, true);
		}
	}

	/// <summary>
	/// Every living enemy within range turns on the taunter for TAUNTTIME seconds. A TAUNT effect
	/// already running is restarted rather than doubled; while it lasts the AI keeps this target.
	/// </summary>
	public void AOETaunt(Transform taunter, Vector3 pos, float range)
	{
		List<GameObject> inRange = FindEnemiesInRange(pos, range);
		foreach (GameObject enemy in inRange)
		{
			AIEnemy ai = enemy.GetComponent<AIEnemy>();
			if (!ai)
			{
				continue;
			}

			EffectBase taunt = ai.HasEffect(EFFECTS.TAUNT);
			if (taunt == null)
			{
				taunt = new EffectBase();
				taunt.effectType = EFFECTS.TAUNT;
				taunt.initialDuration = TAUNTTIME;
				taunt.Duration = taunt.initialDuration;
				ai.AddToEffectList(taunt);
			}
			else
			{
				taunt.Duration = taunt.initialDuration;
			}

			ai.SettargetTransform(taunter, true);
		}
	}

	/// <summary>
	/// Forgets every enemy, after a restart or a level change.
	/// </summary>
	public void ResetEnemyPaty()
	{
		Enemies.Clear();
	}

	private List<GameObject> FindEnemiesInRange(Vector3 pos, float range)
	{
		List<GameObject> inRange = new List<GameObject>();
		foreach (GameObject enemy in Enemies)
		{
			if (!IsAliveEnemy(enemy))
			{
				continue;
			}
			float dist = (enemy.transform.position - pos).magnitude;
			if (dist < range)
			{
				inRange.Add(enemy);
			}
		}
		return inRange;
	}

	private bool IsAliveEnemy(GameObject enemy)
	{
		if (!enemy || !enemy.activeInHierarchy)
		{
			return false;
		}
		CombatStats cStats = enemy.GetComponent<CombatStats>();
		if (!cStats || !cStats.isAlive())
		{
			return false;
		}
		AIEnemy ai = enemy.GetComponent<AIEnemy>();
		if (ai && ai.Dying)
		{
			return false;
		}
		return true;
	}
}
