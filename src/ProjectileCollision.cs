using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On projectile prefabs, with a Rigidbody and a trigger collider. The caster sets EnemyTarget,
/// the velocity, and the effects to carry. A heat seeking projectile bends its flight toward the
/// target at speed. Only the target is hit: it takes every effect's Damage as magic damage, and
/// effects other than DAMAGE (a SLOW) go on its effect list. The projectile is destroyed on the
/// hit; otherwise the caster's 3 second Destroy ends it.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class ProjectileCollision : MonoBehaviour {

	public Transform EnemyTarget;
	public bool heatSeeking = false;
	public float speed = 10.0f;
	// Above 0 the caster lobs this projectile, and overwrites it with the lob it chose.
	public float UpForce = 0.0f;
	// What a disable projectile carries; the caster turns each into an effect in EffectList.
	public List<EFFECTS> effects = new List<EFFECTS>();
	public List<EffectBase> EffectList = new List<EffectBase>();

	// How quickly a heat seeking projectile turns to the target (share of the gap per second).
	private const float SEEKSTEER = 4.0f;
	// Aim at the body rather than the feet.
	private const float AIMHEIGHT = 1.0f;

	private Rigidbody body;
	private bool hit = false;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if (heatSeeking && EnemyTarget && body)
		{
			Vector3 aim = EnemyTarget.position;
			aim.y += AIMHEIGHT;
			Vector3 wanted = (aim - transform.position).normalized * speed;
			body.velocity = Vector3.Lerp(body.velocity, wanted, SEEKSTEER * Time.deltaTime);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (hit || !EnemyTarget)
		{
			return;
		}
		// The caster, spawners and anything else in the way are flown through.
		if (other.gameObject != EnemyTarget.gameObject)
		{
			return;
		}
		hit = true;

		CombatStats stats = EnemyTarget.GetComponent<CombatStats>();
		if (stats && stats.isAlive())
		{
			ThirdPersonControllercs tpc = EnemyTarget.GetComponent<ThirdPersonControllercs>();
			AIEnemy ai = EnemyTarget.GetComponent<AIEnemy>();
			foreach (EffectBase eff in EffectList)
			{
				if (eff.effectType != EFFECTS.DAMAGE)
				{
					if (tpc)
					{
						tpc.AddToEffectList(eff);
					}
					else if (ai)
					{
						ai.AddToEffectList(eff);
					}
				}
				if (eff.Damage > 0.0f)
				{
					stats.ChangeHealth(-1.0f * eff.Damage, DAMAGETYPE.MAGIC, true);
				}
			}
		}

		Destroy(gameObject);
	}
}
