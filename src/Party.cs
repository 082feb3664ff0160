/*
 * Keeps a single persistent party and issues orders to its members. Three lists, `Armies`,
 * `thirdPersons` and `stats`, are filled by `AddToParty` and emptied by `RemoveFromParty`, and the
 * player is held separately in `thePlayer`. Most commands loop over the members, skipping those
 * that are tanking, and then apply the same order to the player. `CreatePartyMember` spawns new
 * members or merges units into an existing one, `GetArmy` picks a member to act, and `ResHeal`
 * revives or heals. `Start` must cache the player's stats and controller before methods such as
 * `SetInCombat`, `ExplodeInRadius`, `Resurrect` or `AOEEffect` run.
 */
using UnityEngine;
using System.Collections.Generic;

public class Party : MonoBehaviour 
{
	/// <summary>
	/// These three lists stay aligned when changed only through `AddToParty` and `RemoveFromParty`.
	/// `Armies` entries are null-checked because destroyed objects compare as null.
	/// </summary>
	public List<GameObject> Armies = new List<GameObject>();
	public static Party party;
	public List<ThirdPersonControllercs> thirdPersons = new List<ThirdPersonControllercs>();
	public List<CombatStats> stats = new List<CombatStats>();	
	public GameObject OverHeadButton;
	public GameObject thePlayer;
	private CombatStats playerCombatStats;
	public UILabel CharacterSheet;
	public const float PARTYFACINGTIME = 0.2f;
	/// <summary>
	/// A round-robin cursor used by `GetArmy`. `incArmyRotateCount` wraps it back to 0 at
	/// `Armies.Count`.
	/// </summary>
	private int armyRotateCount = 0;
	private ThirdPersonControllercs playerTpc;
	
#region Command List
	/// <summary>
	/// Pairs an acting member and its target with an action and a label. `HasCommandListObject`
	/// searches these records newest-first.
	/// </summary>
	public class Command
	{
		public GameObject target;
		public GameObject ActionGuy;
		public UILabel label;
		public ACTIONS action;
	};
	
	List<Command> CommandList = new List<Command>();
#endregion	
	
	
	/// <summary>
	/// Same singleton pattern as the camera: the first instance persists, and later duplicates
	/// destroy themselves.
	/// </summary>
	void Awake()
	{
		if(party == null)
		{
			DontDestroyOnLoad(gameObject);
			party = this;
		}
		else if(party != this)
		{
			Destroy(gameObject);
		}			
	}
	
	
	/// <summary>
	/// Stats are reset before being written into the character sheet. `playerCombatStats` and
	/// `playerTpc` stay unset when `thePlayer` is missing.
	/// </summary>
	void Start()
	{
		if(thePlayer)
		{
			playerCombatStats = thePlayer.GetComponent<CombatStats>();
			playerCombatStats.ResetStatsToBaseValues();
			CharacterSheet.text = playerCombatStats.StatsToText();
			playerTpc = thePlayer.GetComponent<ThirdPersonControllercs>();
		}
	}
	
		
	public void SetPartyHuds(bool visible)
	{
		foreach(CombatStats cStats in stats)
		{
			if(cStats)
			{	
				cStats.SetHud(visible);
			}
		}		
		
		CombatStats pStats = thePlayer.GetComponent<CombatStats>();
		pStats.SetHud(visible);
	}
	
	private void incArmyRotateCount()
	{
		armyRotateCount++;
		if(armyRotateCount >= Armies.Count)
			armyRotateCount = 0;
	}
	
	public void DeselectAll()
	{
		foreach(ThirdPersonControllercs tpcs in thirdPersons)
		{
			if(tpcs.Selector)
				tpcs.Selector.SetActive(false);
			else
				Debug.Log("Selector not set for " + tpcs.gameObject.name);
		}
		if(thePlayer)
		{
			ThirdPersonControllercs playerTpc = thePlayer.GetComponent<ThirdPersonControllercs>();
			if(playerTpc)
			{
				if(playerTpc.Selector)
					playerTpc.Selector.SetActive(false);
				else
					Debug.Log("Selector not set for " + playerTpc.gameObject.name);
			}
		}
	}
	
	/// <summary>
	/// The first pass returns the first member that is not tanking, has no pending action
	/// (`ACTIONS.NONE`) and is alive. Failing that, it walks round-robin from the cursor for any
	/// live member, tanks included, and returns null after a full lap. For example, with 3 members,
	/// cursor 1, member 1 dead and member 2 alive, the cursor moves to 2 and member 2 is returned.
	/// The cursor is not advanced after a return.
	/// </summary>
	public GameObject GetArmy(ACTIONS anAction)
	{
		foreach(ThirdPersonControllercs tpcs in thirdPersons)
		{
			if(!tpcs.Tanking)
			{
				if(tpcs.GetLastRequestedAction() == ACTIONS.NONE)
				{
					if(tpcs.isAlive())
						return tpcs.gameObject;
				}
			}
		}
		
		bool lapDone = false;
		// An empty party has no one to send; removals may have left the index past the end.
		if(thirdPersons.Count == 0)
			return null;
		if(armyRotateCount >= thirdPersons.Count)
			armyRotateCount = 0;
		int startIndex = armyRotateCount;
		
		while(!lapDone)
		{
			if(thirdPersons[armyRotateCount].isAlive())
			{
				return thirdPersons[armyRotateCount].gameObject;
			}
			else
			{
				incArmyRotateCount();
				if(startIndex == armyRotateCount)
					lapDone = true;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches backwards, so the most recently added command for that member wins. Returns null
	/// when there is none.
	/// </summary>
	public Command HasCommandListObject(GameObject ActionGuy)
	{
		for(int ii=(CommandList.Count-1);ii>=0;ii--)
		{
			if(CommandList[ii].ActionGuy == ActionGuy)
				return CommandList[ii];
		}
		return null;
	}
	
	
	/// <summary>
	/// Counts only the listed members aimed at `target`; the player is not included.
	/// </summary>
	public int CountTargets(Transform target)
	{
		int count = 0;
		foreach(ThirdPersonControllercs tpcs in thirdPersons)
		{
			if(tpcs.targetTransform == target)
			++count;			
		}
		
		return count;		
	}
	
	/// <summary>
	/// A non-tanking member is ordered to act on `target`. The return value is how many members now
	/// aim at that member's target; for example, two others already on it gives 3. A tanking member
	/// keeps its own target, and that target is what gets counted.
	/// </summary>
	public int AddToCommandList(GameObject target, GameObject ActionGuy, UILabel label, ACTIONS action)
	{						
		ThirdPersonControllercs thirdPst = ActionGuy.GetComponent<ThirdPersonControllercs>();
		if(thirdPst)
	 	{
 			if(!thirdPst.Tanking)
			thirdPst.DoNextAction(true, target.transform, action);
		}
	
		return CountTargets(thirdPst.targetTransform);
	}
	
	public void RemoveCommandList(GameObject ActionGuy)
	{
	}
	
	public void RemoveAllCommandList()
	{	
		CommandList.Clear();
	}
	
	/// <summary>
	/// Tanking members keep their current combat state, while the player is always switched through
	/// `playerTpc`.
	/// </summary>
	public void SetInCombat(bool mode)
	{
		foreach(ThirdPersonControllercs tpcs in thirdPersons)
		{
			if(!tpcs.Tanking)
				tpcs.SetInCombat(mode);
		}
		
		playerTpc.SetInCombat(mode);
	}
	
	/// <summary>
	/// Starts a melee attack for every non-tanking member and then for the player.
	/// </summary>
	public void Party_Attack()
	{	
		foreach(GameObject army in Armies)
		{
			if(army)
			{
				ThirdPersonControllercs thirdPst = army.GetComponent<ThirdPersonControllercs>();
				if(thirdPst)
				{
					if(!thirdPst.Tanking)
						thirdPst.StartMeleeAttack();
				}
			}
		}		
		
		if(thePlayer)
		{			
			ThirdPersonControllercs thirdPst = thePlayer.GetComponent<ThirdPersonControllercs>();
			if(thirdPst)
				thirdPst.StartMeleeAttack();
		}		
	}
	
	/// <summary>
	/// Only the first non-tanking member becomes the tank. If all of them are already tanking,
	/// nothing changes.
	/// </summary>
	public void SendTank(Transform enemyToTank)
	{
		foreach(ThirdPersonControllercs tpcs in thirdPersons)
		{
			if(!tpcs.Tanking)
			{
				tpcs.Tanking = true;
				tpcs.SettargetTransform(enemyToTank);
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Gives every non-tanking member and then the player the same action against `Enemy`.
	/// </summary>
	public void faceAttack(Transform Enemy, ACTIONS st)
	{
		foreach(GameObject army in Armies)
		{
			if(army)
			{
				ThirdPersonControllercs thirdPst = army.GetComponent<ThirdPersonControllercs>();
				if(thirdPst)
				{
					if(!thirdPst.Tanking)
						thirdPst.DoNextAction(true, Enemy, st);
				}
			}
		}		

		if(thePlayer)
		{			
			
			ThirdPersonControllercs thirdPst = thePlayer.GetComponent<ThirdPersonControllercs>();
			if(thirdPst)
				thirdPst.DoNextAction(true, Enemy, st);
		}

	}
	
	/// <summary>
	/// Tanking is not checked here, so every member and the player get the same facing flag.
	/// </summary>
	public void setPartyFacingEnemy(bool faceEn)
	{
		
		foreach(GameObject army in Armies)
		{
			if(army)
			{
				ThirdPersonControllercs thirdPst = army.GetComponent<ThirdPersonControllercs>();
				if(thirdPst)
				{
					thirdPst.SetFacingEnemy(faceEn);
				}
			}
		}
		
		if(thePlayer)
		{
			ThirdPersonControllercs thirdPst = thePlayer.GetComponent<ThirdPersonControllercs>();
			if(thirdPst){
				thirdPst.SetFacingEnemy(faceEn);}
		}		
	}
		
		
	
	/// <summary>
	/// Starts from the player at distance 100000. Only live members strictly closer replace the
	/// current choice, and the player is tested last. If no one qualifies, the player is returned
	/// even when dead.
	/// </summary>
	public GameObject FindNearestPartyMember(Vector3 Position)
	{
		float near = 100000;
		GameObject nearestGO = thePlayer;
		
		foreach(GameObject army in Armies)
		{
			if(army)
			{
				float dist = Vector3.Distance(Position, army.transform.position);
				//check if lower (and alive)
				if(dist < near)
				{
					ThirdPersonControllercs thirdPst = army.GetComponent<ThirdPersonControllercs>();
					if(thirdPst)
					{
						if(thirdPst.isAlive())
						{
							nearestGO = army;
							near = dist;	
						}
					}
				}
			}		
		}
		
		if(thePlayer)
		{
			float dist = Vector3.Distance(Position, thePlayer.transform.position);
			//check if lower (and alive)
			if(dist < near)
			{
				ThirdPersonControllercs thirdPst = thePlayer.GetComponent<ThirdPersonControllercs>();
				if(thirdPst)
				{
					if(thirdPst.isAlive())
					{		
						nearestGO = thePlayer;
						near = dist;	
					}
				}
			}
		}
		
		return nearestGO;
		
	}
	
	public void FindSummoner(GameObject CreatureToSummon)
	{
		foreach(ThirdPersonControllercs thirdPst in thirdPersons)
		{
		}
	}
		
	
	/// <summary>
	/// Matches by name. This works for spawned members because `CreatePartyMember` strips "(Clone)"
	/// from the instance name.
	/// </summary>
	public GameObject checkIfArmyExists(GameObject GO)
	{
		foreach(GameObject army in Armies)
		{
			if((army)&&(army.name == GO.name))
			{
				return army;
			}
		}		
		
		return null;			
	}

	//npc only
	public void AddToParty(GameObject newPartyMember)
	{	
	
		// The new member needs a controller and stats. `stayNear` is set to the player's
		// transform, so `thePlayer` must be set.
		Armies.Add(newPartyMember);
			
		ThirdPersonControllercs thirdP = newPartyMember.GetComponent<ThirdPersonControllercs>();
		thirdPersons.Add(thirdP);
		
		thirdP.stayNear = thePlayer.transform;
			
		CombatStats cStats = newPartyMember.GetComponent<CombatStats>();
		
		stats.Add(cStats);			
	}

	//npc only
	public void RemoveFromParty(GameObject PartyMember)
	{		
		// Removes the member from all three lists, then hides its HUD and calls `RemoveRider` on
		// its stats.
		Armies.Remove(PartyMember);		
		ThirdPersonControllercs thirdP = PartyMember.GetComponent<ThirdPersonControllercs>();		
		thirdPersons.Remove(thirdP);
		CombatStats cStats = PartyMember.GetComponent<CombatStats>();
		stats.Remove(cStats);
		cStats.SetHud(false);
		cStats.RemoveRider();		
	}
	
	
	/// <summary>
	/// Points the icon at the existing instance and sets the icon's stack count to that instance's
	/// unit count.
	/// </summary>
	public void LinkIconToArmy(GameObject armyPrefab, GameObject charIcon)
	{
		GameObject existingArmy = checkIfArmyExists(armyPrefab);
		if(existingArmy)
		{
			CombatStats cStats = existingArmy.GetComponent<CombatStats>();
			cStats.charIcon = charIcon;
			
			Draggable drag = charIcon.GetComponent<Draggable>();
			drag.ChangeStacks(cStats.units);
			drag.ArmyInstance = existingArmy;
		}
		else
		{
			Debug.Log("Cannot Find army to match to icon - " + charIcon.name + "in party LinkIconToArmy()");
		}		
	}
	
	/// <summary>
	/// If a same-named member exists, the units are added to it; for example, 5 existing units plus
	/// 3 gives 8. Otherwise a new instance is spawned, registered in the party and mounted by the
	/// player's controller. With `randomisePos`, x and y are shifted by the current member count;
	/// for example, 2 members gives +2 and +2.
	/// </summary>
	public GameObject CreatePartyMember(GameObject armyPrefab, int units, Vector3 pos, bool randomisePos, GameObject charIcon)
	{			
		GameObject existingArmy = checkIfArmyExists(armyPrefab);
		if(existingArmy == null)
		{
			//if randomise pos is true, we are loading from file so put the characters near their original pos
			if(randomisePos == true)
			{
				pos.x += Armies.Count;
				pos.y += Armies.Count;
			}
			
			existingArmy = Instantiate(armyPrefab, 
                    pos, 
                    transform.rotation) as GameObject;		
			
			// Removing the suffix makes the instance name equal the prefab name, so
			// `checkIfArmyExists` can find it later.
			existingArmy.name = existingArmy.name.Replace("(Clone)", string.Empty);
			
			CombatStats cStats = existingArmy.GetComponent<CombatStats>();
			cStats.charIcon = charIcon;
			cStats.ChangeUnits(units);	

			AddToParty(existingArmy);
			
			ThirdPersonControllercs thirdP = thePlayer.GetComponent<ThirdPersonControllercs>();
			thirdP.MountUnit(existingArmy);
		}
		else
		{
			CombatStats cStats = existingArmy.GetComponent<CombatStats>();
			cStats.ChangeUnits(units + cStats.units);			
		}
	

		return existingArmy;
	}
	
	

	/// <summary>
	/// Gives the effect to each listed member and then to the player. Any particle object is
	/// parented to the recipient so it follows them.
	/// </summary>
	public void AddEffectToParty(EffectBase eff, GameObject particleEffect)
	{
		foreach(ThirdPersonControllercs thirdP in thirdPersons)
		{
			thirdP.AddToEffectList(eff);
			
			if(particleEffect)
			{
				GameObject  newGo = Instantiate(particleEffect, 
					                             thirdP.gameObject.transform.position, 
					                             thirdP.gameObject.transform.rotation) as GameObject;				
				if(newGo)	                    
					newGo.transform.parent = thirdP.gameObject.transform;
			}
		}
		
		if(thePlayer)
		{			
			ThirdPersonControllercs thirdPst = thePlayer.GetComponent<ThirdPersonControllercs>();
			if(thirdPst)
			{
				thirdPst.AddToEffectList(eff);
				
				if(particleEffect)
				{
					GameObject  newGo = Instantiate(particleEffect, 
						                             thirdPst.gameObject.transform.position, 
						                             thirdPst.gameObject.transform.rotation) as GameObject;				
					if(newGo)	                    
						newGo.transform.parent = thirdPst.gameObject.transform;
				}
			}
		}
	}

	/// <summary>
	/// Teleports the members only, not the player. The particle is spawned after the teleport, so
	/// it appears at the new position.
	/// </summary>
	public void ComeToMe(GameObject particleEffect)
	{
		foreach(ThirdPersonControllercs thirdP in thirdPersons)
		{
			thirdP.TelePortToPlayer();
			
			if(particleEffect)
			{
				GameObject  newGo = Instantiate(particleEffect, 
				                             thirdP.gameObject.transform.position, 
				                             thirdP.gameObject.transform.rotation) as GameObject;				
				if(newGo)	                    
					newGo.transform.parent = thirdP.gameObject.transform;
			}
		}
	}
	
	
	/// <summary>
	/// Effects other than `EFFECTS.DAMAGE` are added to the controller. Every effect's `Damage` is
	/// then applied with a linear falloff. For example, range 10 and distance 4 give a ratio of
	/// 0.6, so 50 damage takes 30 health.
	/// </summary>
	public void TestExplode(CombatStats cStats, List<EffectBase> EffectList, float range, Vector3 pos)
	{
		float dist = (cStats.transform.position - pos).magnitude;	
		if(dist < range)
		{
			foreach(EffectBase eff in EffectList)
			{
				if(eff.effectType != EFFECTS.DAMAGE)
				{
					ThirdPersonControllercs npc = cStats.gameObject.GetComponent<ThirdPersonControllercs>();
					if(npc)
					npc.AddToEffectList(eff);
				}
				
				if(cStats)
				{
					float ratio = 1 - (dist/range);
					cStats.ChangeHealth(-1 * eff.Damage * ratio, DAMAGETYPE.MAGIC, true);
				}
			}		
		}
	}
	
	public void ExplodeInRadius(List<EffectBase> EffectList, float range, Vector3 pos)
	{
		foreach(CombatStats cStats in stats)
		{
			TestExplode(cStats, EffectList, range, pos);
		}
		// The player is tested after all members, using the stats cached in `Start`.
		TestExplode(playerCombatStats, EffectList, range, pos);
	}
	
	/// <summary>
	/// Summoned units (those with a `Summoner`) are skipped. Revival applies only to non-player
	/// members with fewer units than `OriginalUnits`. The units revived are floor(power /
	/// MaxHealth), capped at the number missing, and the leftover power heals. For example, power
	/// 250, MaxHealth 100, 5 original units and 3 current gives 2 revived, 5 units, 50 health
	/// healed, and health of at least 1.
	/// </summary>
	public void ResHeal(CombatStats cStats, float resurrectPower, GameObject ResurrectEffect, bool resetOrginalUnits, bool OnlyResInCombat)
	{
		int unitsRevived = 0;
		//dont res while running away
		bool mayRevive = true;
		// Outside combat with `OnlyResInCombat` set, revival is blocked. The plain heal below
		// still runs because `unitsRevived` stays 0.
		if(playerTpc.GetInCombat() == false && OnlyResInCombat == true)
			mayRevive = false;
		
		if(cStats.Summoner == null)
		{
			if((cStats.OriginalUnits > cStats.units)&&(cStats != playerCombatStats)&&(mayRevive == true))
			{	
				//how many units we can bring back
				unitsRevived = (int)Mathf.Floor(resurrectPower / cStats.MaxHealth);
				
				//bring back missing troops first
				if(unitsRevived > 0)
				{
					int numMissing = (cStats.OriginalUnits - cStats.units);
					if(unitsRevived > numMissing)
						unitsRevived = numMissing;
					cStats.ChangeUnits(cStats.units + unitsRevived);
				
					//bring back the rest in the first army
					float remainder = resurrectPower % cStats.MaxHealth;
					cStats.ChangeHealth(remainder, DAMAGETYPE.MAGIC, true);
					
					if(cStats.Health < 1)
						cStats.Health = 1;
					
					ThirdPersonControllercs npc = cStats.gameObject.GetComponent<ThirdPersonControllercs>();
					npc.ResurrectFromDead();
				
					if(ResurrectEffect)
					{
						GameObject  newGo = Instantiate(ResurrectEffect,
						                             cStats.gameObject.transform.position,  
						                             cStats.gameObject.transform.rotation) as GameObject;				
						if(newGo)	                    
							newGo.transform.parent = cStats.gameObject.transform;
					}
					
					//the res effect resets the original units
					if(resetOrginalUnits)
						cStats.OriginalUnits = cStats.units;
				}
			}
			
			// When no unit was revived, the full power is used as a heal unless the member is
			// disabled.
			if(unitsRevived <= 0)
			{
				ThirdPersonControllercs npc = cStats.gameObject.GetComponent<ThirdPersonControllercs>();
				if(npc.isDisabled() == false)
				{		
					cStats.ChangeHealth(resurrectPower, DAMAGETYPE.MAGIC, true);
					
					if(cStats.Health < 1)
						cStats.Health = 1;
				}
			}
		}	
	}
	
	public void Resurrect(GameObject ResurrectEffect)
	{		
		// Uses 70% of the player's `totalMagicDamage`, reaches every member and the player, and
		// resets `OriginalUnits` after a revival.
		float resurrectPower = playerCombatStats.totalMagicDamage * 0.7f;
		
		foreach(CombatStats cStats in stats)
		{		
			ResHeal(cStats, resurrectPower, ResurrectEffect, true, false);
		}
		
		ResHeal(playerCombatStats, resurrectPower, ResurrectEffect, true, false);
	}
	
	
	public void AOEEffect(float range, Vector3 pos)
	{
		// Uses 80% of the player's `totalMagicDamage`, reaches only those within range, revives
		// only in combat and leaves `OriginalUnits` unchanged.
		float resurrectPower = playerCombatStats.totalMagicDamage * 0.8f;
		
		foreach(CombatStats cStats in stats)
		{
			
			float dist = (cStats.transform.position - pos).magnitude;
			if(dist < range)
			{
				ResHeal(cStats, resurrectPower, null, false, true);
			}
		}	
		
		float playerDist = (playerCombatStats.transform.position - pos).magnitude;
		if(playerDist < range)
		{
			ResHeal(playerCombatStats, resurrectPower, null, false, true);
		}		
	}

}
