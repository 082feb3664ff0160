/*
 * Holds the combat numbers for one stack of identical units: how many units there are, per-unit
 * health, damage, defence, shield and leadership, plus the HUD widgets that show them. Awake
 * records the inspector values as bases and computes stack totals. Start picks the controller from
 * the tag and looks up the scene objects on Godject and PrefabHolder. ChangeHealth is the path for
 * damage and healing: it splits damage with a mount, passes it through ChangeShield, applies
 * defence, and turns extra or missing health into a new unit count through ChangeUnits, which
 * refreshes the totals, labels and summoner. Losing the last unit runs HUD teardown, rewards and
 * enemy-party bookkeeping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatStats : MonoBehaviour {
	
	public float experience = 0.0f;
	public GameObject[] abilities;
	public CLASS Class = CLASS.COMMONER;
	public float SummoningLeadershipPerUnit = 0.0f;
	public float baseSummoningLeadership = 0;
	public float TotalSummoningLeadership = 0.0f;
	public float CurrentLeadershipSummoned = 0.0f;
	public GameObject Summoner = null;
	public const float MELEERANGE = 3.25f;
	public const float STAYNEARDIST = 6.0f;
	public const float SPELLCASTDELAY = 0.6f;
	/// <summary>
	/// Stack totals that UpdateDamage keeps in step with units.
	/// </summary>
	public float totalPhysicalDamage = 0;
	public float totalMagicDamage = 0;
	
	public float shield = 0;
	public GameObject [] BuffPowers;
	public GameObject [] Summon;
	public GameObject HUDPanel;
	public HUDText ht = null;
	public ThirdPersonControllercs tpc = null; // Player - not used for AI
	public AIEnemy ai = null; // AI - not used for player
	
	private PrefabHolderScript prefabHolderScript;
	/// <summary>
	/// -1 means not tied to a quest; a value of 0 or more is reported to QuestManager when the AI
	/// stack dies.
	/// </summary>
	[HideInInspector] public int questNo = -1;
	public int charLevel = 1;
	public CREATURETYPE CreatureType = CREATURETYPE.GHOUL;
	
	public float baseLeadership = 200.0f;
	public float Leadership = 200.0f;//=[baseLeadership(200)*(1+(n*0.33))]
	public float MaxHealth = 100.0f;
	public float baseHealth = 100.0f;
	public float Health = 100.0f;
	public float leadershipPerUnit = 100.0f;
	public float TotalLeadership = 100.0f;
	public float meleeDamage = 6.0f;
	public float basePhysicalDamage = 6.0f;
	public float basePhysicalDefence = (0.05f); //5%
	public float currentPhysicalDefence = (0.05f); //5%
	public float base1MagicDefence = (0.05f); //5%
	public float currentMagicDefence = (0.05f); //5%
	public int units = 1;
	public float magicDamgePerUnit = 4;
	public float baseMagicDamge = 4;
	public float MaxShield = 0.2f;
	
	
	public UISlider SheildSlider;
	public Transform ShieldBar;
	public UILabel UnitsLabel;
	
	private GameObject godJect;
	private Party party;
	private EnemyParty enemyParty;
	private SelectionManager selectionManager;
	
	public GameObject charIcon;
	
	private UISlider expSlider;
	public GameObject LevelUpParticleEffect;
	/// <summary>
	/// Each bar shows the current unit's health fraction and is refreshed at the end of
	/// ChangeHealth.
	/// </summary>
	public List<UISlider> Healthbars = new List<UISlider>();
	
	
	public int MaxNoOfSummonedArmies = 3;
	
	public NewLevelTrigger levelTrigger;
	/// <summary>
	/// Highest unit count this stack has reached, since ChangeUnits only raises it; the death
	/// reward scales from it because units is zero by then.
	/// </summary>
	[HideInInspector] public int OriginalUnits = 1;

	/// <summary>
	/// Orange used for floating damage numbers on non-player stacks; stacks with a tpc get red.
	/// </summary>
	private Color enemyTextColor = new Color(1.0f, 0.38431373f, 0.0f);


	/// <summary>
	/// Records the inspector values as bases before anything scales them, so ResetStatsToBaseValues
	/// can rebuild level-scaled stats later. CalculateLeadershipOfOne runs first, on the unscaled
	/// stats.
	/// </summary>
	void Awake() {
		
		CalculateLeadershipOfOne();
		
		baseHealth = MaxHealth;
		basePhysicalDamage = meleeDamage;
		baseMagicDamge = magicDamgePerUnit;
		baseSummoningLeadership = SummoningLeadershipPerUnit;
		
		UpdateDamage();
		
		// Overwrites the total set by CalculateLeadershipOfOne, which had truncated the per-unit
		// value, with the untruncated product.
		TotalLeadership = leadershipPerUnit * units;
		
		TotalSummoningLeadership = SummoningLeadershipPerUnit * units;
		
	}
	
	// Use this for initialization
	void Start () {
		
		// Only the object named Player1 gets the experience bar, and AddExperience writes to
		// expSlider.
		if (gameObject.name == "Player1")
		{
			GameObject expbar = GameObject.Find("ExperienceBar");
			expSlider = expbar.GetComponent<UISlider>();
		}
		
		// The tag decides which controller is stored and the other stays null; many branches below
		// test tpc first and ai second.
		if (this.gameObject.tag == "Party")
		{
			tpc = this.gameObject.GetComponent<ThirdPersonControllercs>();
		}
		else if (this.gameObject.tag == "teamfightall")
		{
			ai = this.gameObject.GetComponent<AIEnemy>();
		}
		
		GameObject prefabholder = GameObject.Find("PrefabHolder");
		prefabHolderScript = prefabholder.GetComponent<PrefabHolderScript>();
		
		godJect = GameObject.Find("Godject");
		party = godJect.GetComponent<Party>();
		enemyParty = godJect.GetComponent<EnemyParty>();
		selectionManager = godJect.GetComponent<SelectionManager>();
	}
	
	
	/// <summary>
	/// A stack with zero or negative units still reports one unit's damage: meleeDamage 6 with
	/// units 0 gives 6, not 0.
	/// </summary>
	private void UpdateTotalPhysicalDamage()
	{
		totalPhysicalDamage = meleeDamage * units;
		if (units <= 0)
		{
			totalPhysicalDamage = meleeDamage;
		}
	}
	
	/// <summary>
	/// Uses the same one-unit floor as physical damage.
	/// </summary>
	private void UpdateTotalMagicDamage()
	{
		totalMagicDamage = magicDamgePerUnit * units;
		if (units <= 0)
		{
			totalMagicDamage = magicDamgePerUnit;
		}
	}
	
	private void UpdateDamage()
	{
		UpdateTotalPhysicalDamage();
		UpdateTotalMagicDamage();
	}
	
	public void AddHealthBar(UISlider item)
	{
		Healthbars.Add(item);
	}
	
	public void SetShieldBar(float value)
	{
		if (SheildSlider)
		{
			SheildSlider.value = value;
		}
	}
	
	/// <summary>
	/// The cap is a MaxShield fraction of the whole stack's health: MaxHealth 100, 3 units and
	/// MaxShield 0.2 give a cap of 60, so a shield of 59.95 counts as full.
	/// </summary>
	public bool isShieldAtMax()
	{
		// 0.1f is a bias for floating point inaccuracies
		float shieldCap = ((MaxHealth) * units) * MaxShield;
		if (shield >= shieldCap - 0.1f)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Checks only the current unit's Health, not the stack total.
	/// </summary>
	public bool isAtMaxHealth()
	{
		// 0.1f is a bias for floating point inaccuracies
		if (Health >= MaxHealth - 0.1f)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A negative input absorbs damage and a positive input adds shield. For damage, the return is
	/// the part that got through (negative), or a non-negative remainder when the shield took it
	/// all; with no shield the damage comes back unchanged. For additions, the return is the
	/// requested amount even if the cap cut it.
	/// </summary>
	public float ChangeShield(float shieldChange)
	{
		if (shieldChange < 0.0f)
		{
			
			if (shield <= 0.0f)
			{
				return shieldChange;
			}
			
			shield += shieldChange;
			// Keeps the unclamped result: shield 10 hit for -25 gives -15, the overflow that
			// reaches health, while shield 30 hit for -25 gives 5, a fully absorbed hit.
			float retVal = shield;
			float stackShieldCap = ((MaxHealth) * units)*MaxShield;
			shield = Mathf.Clamp(shield, 0, stackShieldCap);
			
			if (SheildSlider)
			{
				SheildSlider.value = Mathf.Clamp(shield/stackShieldCap,0.0f,1.0f);
			}
			
			// The shield was broken through, so the break effect plays and the SHIELD effect is
			// dropped from the controller; the next shield gain then creates a fresh effect.
			if (retVal < 0.0f)
			{
			
				GameObject shieldBreak = (GameObject)Instantiate(prefabHolderScript.ShieldBreak, transform.position, transform.rotation);
				shieldBreak.transform.parent = this.transform;
				
				if (ShieldBar)
				{
					ShieldBar.gameObject.SetActive(false);
				}
				
				if (tpc)
				{
					if (tpc.ShieldEffect != null)
					{
						if( tpc.EffectList.Remove( tpc.ShieldEffect ) == false )
						{
							Debug.Log("Can't remove ? tpc.EffectList.Remove( tpc.ShieldEffect ) " + gameObject.name );
						}
					}
					
					tpc.ShieldEffect = null;
				}
				else if (ai)
				{
					if (ai.ShieldEffect != null)
					{
						if( ai.EffectList.Remove( ai.ShieldEffect ) == false )
						{
							Debug.Log("Can't remove ? tpc.EffectList.Remove( tpc.ShieldEffect ) " + gameObject.name );
						}
					}
					
					ai.ShieldEffect = null;
				}
				
			}
			
			// The popup shows only the amount absorbed: the whole hit if shield remains, otherwise
			// the hit minus the overflow, so -25 with an overflow of -15 shows -10.
			if (ht)
			{
				if (shield > 0.0f)
				{
					ht.Add(shieldChange, Color.grey, 0.0f);
				}
				else
				{
					ht.Add(shieldChange - retVal, Color.grey, 0.0f);
				}
			}

			return retVal;
		}
		
		// Gaining shield starts a 10-second SHIELD effect on the controller, or resets its
		// duration if one is already running.
		if (tpc)
		{
			if (tpc.ShieldEffect == null)
			{
				tpc.ShieldEffect = new EffectBase();
				tpc.ShieldEffect.initialDuration = 10.0f;
				tpc.ShieldEffect.Duration = tpc.ShieldEffect.initialDuration;
				tpc.ShieldEffect.effectType = EFFECTS.SHIELD;
				tpc.AddToEffectList(tpc.ShieldEffect);
			}
			else
			{
				tpc.ShieldEffect.Duration = tpc.ShieldEffect.initialDuration;
			}
		}
		else if (ai)
		{
			if (ai.ShieldEffect == null)
			{
				ai.ShieldEffect = new EffectBase();
				ai.ShieldEffect.initialDuration = 10.0f;
				ai.ShieldEffect.Duration = ai.ShieldEffect.initialDuration;
				ai.ShieldEffect.effectType = EFFECTS.SHIELD;
				ai.AddToEffectList(ai.ShieldEffect);
			}
			else
			{
				ai.ShieldEffect.Duration = ai.ShieldEffect.initialDuration;
			}
		}
		
		float shieldCap = ((MaxHealth) * units) * MaxShield; // 20% of Healthbar
		
		if (!ShieldBar)
		{
			Debug.Log("Shield bar missing on " + gameObject.name);
		}
		else
		{
			ShieldBar.gameObject.SetActive(true);
		}
		
		if (ht)
		{
			// Shows only the amount that fits under the cap: shield 50, cap 60 and +20 shows +10.
			if( ( shield + shieldChange ) < shieldCap)
			{
				ht.Add(shieldChange, Color.white, 0.0f);	
			}
			else
			{
				ht.Add(shieldCap - shield, Color.white, 0.0f);	
			}
		}
		shield += shieldChange;
		shield = Mathf.Clamp( shield, 0, shieldCap );
		
		if (SheildSlider)
		{
			SheildSlider.value = Mathf.Clamp(shield/shieldCap,0.0f,1.0f);
		}
		return shieldChange;
	}
	
	/// <summary>
	/// Sets the stack size and recomputes everything derived from it; ChangeHealth and
	/// InitialiseSummon change units through here. A negative count is stored as given, and only
	/// the icon's stack display is floored at zero.
	/// </summary>
	public void ChangeUnits(int newUnits)
	{
		units = newUnits;
		
		if (units > OriginalUnits)
		{
			OriginalUnits = units;
		}

		UpdateDamage();
		
		//need to update the leadership
		TotalLeadership = leadershipPerUnit * units;
		
		TotalSummoningLeadership = SummoningLeadershipPerUnit * units;
	
		
		if (UnitsLabel)
		{
			UnitsLabel.text = units.ToString();
		}
		
		//update summoner of the leadership
		if (Summoner)
		{
			AIEnemy summonerAi = Summoner.GetComponent<AIEnemy>();
			if (summonerAi)
			{
				summonerAi.RecalulateCurrentLeadershipSummoned();
			}
			
			ThirdPersonControllercs summonerTpc = Summoner.GetComponent<ThirdPersonControllercs>();
			if (summonerTpc)
			{
				summonerTpc.RecalulateCurrentLeadershipSummoned();
			}
			
		}
		
		if (charIcon)
		{
			Draggable d = charIcon.GetComponent<Draggable>();
			if (d)
			{
				if (d.stacksLabel)
				{
					int stack = units;
					if (stack < 0)
					{
						stack = 0;
					}
					d.ChangeStacks(stack);
				}
				else
				{
					Debug.Log("Stacks Label missing on " + gameObject.name);
				}
			}
			else
			{
				Debug.Log("Draggable missing on " + gameObject.name);
			}
		}
		
	}
	
	
	/// <summary>
	/// Acts only on a tpc that has a Rider, dismounting that rider through the rider's own
	/// controller.
	/// </summary>
	public void RemoveRider()
	{
		if (tpc && tpc.Rider)
		{
			ThirdPersonControllercs ridertpc = tpc.Rider.GetComponent<ThirdPersonControllercs>();
			ridertpc.UnMount();
		}
	}
	
	/// <summary>
	/// A negative healthChange is damage; a positive one is healing or, with SUMMONING, added
	/// summoned units. Health belongs to the current unit, and whole units gained or lost go into
	/// units. Passing Aggro as false lets damage land without waking the AI.
	/// </summary>
	public void ChangeHealth(float healthChange, DAMAGETYPE damtype, bool Aggro = true)
	{
		if (healthChange < 0.0f)
		{
			//We need to check if we are taking damage and if we are on a horse
			//then we need to split the damage between the horse and the player
			
			if (this.gameObject == party.thePlayer && tpc && tpc.mounted)
			{
				
				CombatStats combatstats = tpc.Steed.GetComponent<CombatStats>();
				
				// A mounted player's steed takes units/(units+1) of the damage: a 3-unit steed
				// takes 3/4 of -40, which is -30, and the player keeps -10.
				float divvy = combatstats.units / (combatstats.units + 1.0f);
				
				float damage = divvy * healthChange;
				
				combatstats.ChangeHealth(damage, damtype);
				
				//Reduce damge on player
				healthChange -= damage;
				
			}
			
			// Any non-negative return means the shield took the whole hit, so nothing reaches
			// Health.
			float shieldRet = ChangeShield(healthChange);
			if (shieldRet < 0.0f)
			{
				healthChange = shieldRet;
			}
			else
			{
				healthChange = 0.0f;
			}
			
			//if this is the AI, then the player is attacking it so it should attack the player as well	
			if(ai && Aggro == true)
			{
				ai.WakeUp();
			}
			
		}
		
		
		if (healthChange > 0)
		{
			if (damtype != DAMAGETYPE.SUMMONING)
			{
				Health += healthChange;
				// Plain healing only tops up the current unit, up to MaxHealth, and never adds
				// units.
				Health = Mathf.Clamp(Health, -1.0f, MaxHealth); 
			}
			else
			{
				//Summoning add to stack is tricky
				float SummonHealth = healthChange + Health + ((units - 1) * MaxHealth);
				int SummonUnits = (int)(SummonHealth / MaxHealth) + 1;
				ChangeUnits(SummonUnits);
				Health = SummonHealth % MaxHealth;
				
				if (Health == 0)
				{
					Health = 0.1f;
				}
			}
		}
		else
		{
			// Defence removes a fraction of the damage: -20 physical at 0.05 defence lowers Health
			// by 19. Damage types other than PHYSICAL and MAGIC leave Health unchanged.
			if (damtype == DAMAGETYPE.PHYSICAL)
			{
				Health += (healthChange - (healthChange * currentPhysicalDefence));
			}
			else if (damtype == DAMAGETYPE.MAGIC)
			{
				Health += (healthChange - (healthChange * currentMagicDefence));
			}
		}
		
		// Popups show the value from before defence, in red for a tpc, orange for others, and
		// green for zero or gains.
		if (ht)
		{
			if (healthChange < 0.0f)
			{
				if (tpc)
				{
					ht.Add(healthChange, Color.red, 0.0f);
				}
				else
				{
					ht.Add(healthChange, enemyTextColor, 0.0f);
				}
			}
			else
			{
				ht.Add(healthChange, Color.green, 0.0f);
			}
		}
		
		// The deficit spills into the stack: with MaxHealth 100, 3 units and Health -30, the total
		// is 270, giving 2 units with Health 70 (set in the else branch).
		if (Health <= 0.0f)
		{
			float totalHealth = (units * MaxHealth) + Health;
			int newUnits = (int)(totalHealth / MaxHealth);
			ChangeUnits(newUnits);
			
			// The last unit is gone: Health is clamped to at least -1 and the death sequence runs.
			if ( units <= 0 )
			{
				Health = Mathf.Clamp(Health, -1.0f, MaxHealth);
				
				// Opening Portal, no more guardians
				if (levelTrigger)
				{
					levelTrigger.enabled = true;
					Inventory.Inv.setHelpBox("Guardian down! Portal opened.", false);
				}
				
				// Player-side death hides the HUD and selector, drops the stack from the selection
				// and from its summoner's armies, and dismounts any rider, all before dying
				// starts.
				if (this.tpc)
				{
					SetHud(false);
					tpc.Selector.SetActive(false);

					if (selectionManager.Hastpc(tpc) == true)
					{
						selectionManager.Remove(tpc);
					}
					
					if (Summoner)
					{
						ThirdPersonControllercs summtpc = Summoner.GetComponent<ThirdPersonControllercs>();
						if (summtpc)
						{
							summtpc.RemoveSummonedArmy(this.gameObject);
						}
					}
					
					RemoveRider();
				}
				
				MakeDieOnGround();

				if (this.tpc)
				{
					//make dying
					tpc.StartDying();
				}
				else if (this.ai)
				{
					// Enemy HUD buttons go at once, and the panel itself is hidden after 2.5
					// seconds.
					SetHudButtons(false);
					// and will be disabled after 2.5 seconds
					StartCoroutine(DelaySetHud(false,2.5f));
					
					// Quest credit and rewards are skipped when the AI is already dying.
					if (!ai.Dying)
					{
						if (questNo >= 0)
						{
							QuestManager.qm.KilledForQuest(questNo);
						}

						CalculateLeadershipOfOne();
						
						// Rewards scale with the stack's peak size: OriginalUnits 4 and
						// leadershipPerUnit 300 make 1200, so gold is drawn from 100 up to but not
						// including 300 and divided by the difficulty multiplier. Experience is a
						// second draw, halved and divided the same way.
						int min = (int)((OriginalUnits * leadershipPerUnit)/12);
						int max = (int)((OriginalUnits * leadershipPerUnit)/4);
						
						if (max > 0)
						{
							int amount = Random.Range(min,max);

							amount = (int)(amount / GameEventHandler.GE.GetDifficultyMultipler());
							GameEventHandler.GE.inventory.SetGold( GameEventHandler.GE.inventory.Gold + amount );
							
							Color col = new Color(1.0f,0.8745098f,0f);
				                        if (ht)
							{
                            	                            	ht.Add("Gold +" + amount, col, 0.0f);
							}
						
							int experienceGained = Random.Range(min,max) / 2;

							experienceGained = (int)(experienceGained / GameEventHandler.GE.GetDifficultyMultipler());
	                                                if (ht)
							{
	                                                        ht.Add("Exp +" + experienceGained, Color.cyan, 0.0f);
							}
							// Experience always goes to the player's CombatStats, whichever
							// character caused the death.
							CombatStats playerStats = party.thePlayer.GetComponent<CombatStats>();
							
							playerStats.AddExperience(experienceGained);
						}
					}
					
					ai.StartDying();
					
					
					MasterAudio.PlaySound("MONSTERDie");
					
					// The enemy leaves the enemy party, combat ends once none remain, and any
					// spawner is told its unit died.
					enemyParty.RemoveEnemy(gameObject);
					
					if (enemyParty.AllEnemiesDead())
					{
						party.SetInCombat(false);
					}
					if (ai.spawnEnemy != null){
						ai.spawnEnemy.SetSpawnedUnitIsDead(true);	
					}
				}
			}
			else
			{
				Health = (totalHealth - (newUnits * MaxHealth));
			}
		}
		
		foreach (UISlider item in Healthbars)
		{
			item.value = Mathf.Clamp(Health/MaxHealth,0.0f,1.0f);
		}
	}
	
	/// <summary>
	/// The cap for the next level is 200*level*(level+1): level 1 needs more than 400 and level 2
	/// more than 1200. At most one level is gained per call, and experience is never reset, so it
	/// builds up against growing caps. The method needs expSlider, which Start sets only for
	/// Player1.
	/// </summary>
	public void AddExperience(float amount)
	{
		experience += amount;
		
		float expcap = 200 * charLevel * (1 + charLevel);
		
		if (experience > expcap )
		{
			charLevel = charLevel + 1;
			
			Inventory.Inv.ReCalcStats();
						
			GameObject clone;
			clone = Instantiate(LevelUpParticleEffect, transform.position, transform.rotation) as GameObject;
			if (clone)
			{
				clone.transform.parent = transform;
			}
			
			MasterAudio.PlaySound("LevelUp");
		
		}
		
		// Recomputed after a possible level-up, so the bar shows progress toward the new cap: 500
		// at level 2 shows 500/1200.
		expcap = 200 * charLevel * (1 + charLevel);

		//Update the XP Bar
		expSlider.value = experience/ expcap;
		
	}
	
	
	/// <summary>
	/// Counts only units; Health is not checked.
	/// </summary>
	public bool isAlive()
	{
		if (units > 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Sets up a new summoned stack from magic power: MagicPower 250 with MaxHealth 100 gives 3
	/// units with Health 50. An exact multiple raises Health to 0.1, and no existing health is
	/// pooled, unlike the SUMMONING path of ChangeHealth.
	/// </summary>
	public void InitialiseSummon(float MagicPower)
	{
		
		int SummonUnits = (int)(MagicPower / MaxHealth) + 1;
		ChangeUnits(SummonUnits);
		Health = MagicPower % MaxHealth;
		
		if (Health == 0)
		{
			Health = 0.1f;
		}
	}
	
	/// <summary>
	/// Goes through ChangeHealth with SUMMONING so the unit count and remainder are rebuilt from
	/// the pooled health.
	/// </summary>
	public void SummonAddToStack(float MagicPower)
	{
		ChangeHealth(MagicPower, DAMAGETYPE.SUMMONING, true);
	}
	
	
	
	public void DestroyHud()
	{
		if (HUDPanel)
		{	
			Destroy(HUDPanel);
		}			
	}
	
	/// <summary>
	/// Toggles each direct child of the panel and leaves the panel object itself as it is.
	/// </summary>
	public void SetHudButtons(bool visible)
	{
		if (HUDPanel)
		{
			foreach(Transform child in HUDPanel.transform) {
				child.gameObject.SetActive(visible);
			}
		}
	}
	
	public IEnumerator DelaySetHud(bool visible, float time)
	{
		
		yield return new WaitForSeconds(time);
		
		//don't wait until the end of the script to actually delete or it will break on the tpc reference
		if (HUDPanel)
		{
			HUDPanel.SetActive(visible);
		}
		
	}
	
	/// <summary>
	/// Recovers a lost HUDPanel from the AddUnitPanel script on the child named HUD: its existing
	/// child is reused, or its Start coroutine is run again to build one. That child must exist.
	/// </summary>
	public void OnEnemyReEnabled()
	{
		if (!HUDPanel)
		{
			Transform HUD = transform.Find("HUD");
			
			AddUnitPanel addUnitScript = HUD.gameObject.GetComponent<AddUnitPanel>();
			if (addUnitScript.child)
			{
				HUDPanel = addUnitScript.child;
			}
			else //generate a new one
			{
				StartCoroutine(addUnitScript.Start());
				print("Created Panel for " + gameObject.name);
			}
		}
		
	}
	
	
	public void SetHud(bool visible)
	{
		//don't wait until the end of the script to actually delete or it will break on the tpc reference
		if (HUDPanel)
		{
			HUDPanel.SetActive(visible);
		}
	}
	
	
	/// <summary>
	/// Rebuilds level-scaled stats from the bases recorded in Awake, adding 33% of each base per
	/// level: at level 1, baseHealth 100 gives floor(133.0) = 133. Defences are scaled but not
	/// floored, and each damage total is refreshed right after its per-unit value.
	/// </summary>
	public void ResetStatsToBaseValues()
	{
		
		float percentIncreasePR = (charLevel ) * 0.33f;
		
		MaxHealth = Mathf.Floor(baseHealth + (percentIncreasePR) * baseHealth);
		
		meleeDamage = Mathf.Floor(basePhysicalDamage + (percentIncreasePR) * basePhysicalDamage);
		UpdateTotalPhysicalDamage();
		
		magicDamgePerUnit = Mathf.Floor(baseMagicDamge + (percentIncreasePR) * baseMagicDamge);
		UpdateTotalMagicDamage();
				
		currentPhysicalDefence = basePhysicalDefence + (percentIncreasePR) * basePhysicalDefence;
		currentMagicDefence = base1MagicDefence + (percentIncreasePR) * base1MagicDefence;
		
		Leadership = Mathf.Floor(baseLeadership + (percentIncreasePR) * baseLeadership);
		
		// Scaled from its base alone, not multiplied by units as in ChangeUnits.
		TotalSummoningLeadership = Mathf.Floor(baseSummoningLeadership + (percentIncreasePR) * baseSummoningLeadership);
		
	}
	
	
	/// <summary>
	/// Builds a multi-line summary that pairs each base value with its current value in green,
	/// using bracketed hex colour tags closed by [-]; defences are shown as percentages.
	/// </summary>
	public string StatsToText()
	{
		
		string statsText = "Level " + charLevel  + "[-]\n";
		statsText += "[FFFFFF]Attack " + (basePhysicalDamage) + " ([00FF00]" + totalPhysicalDamage + "[FFFFFF]) [-]\n";
		statsText += "[FFFFFF]Magic " + (baseMagicDamge) + " ([00FF00]" + totalMagicDamage + "[FFFFFF]) [-]\n";
		statsText += "[FFFFFF]Max Health " + (baseHealth) + " ([00FF00]" + MaxHealth + "[FFFFFF])[-]\n";
		statsText += "[FFFFFF]Physical Defence " + (basePhysicalDefence * 100.0f) + "% ([00FF00]" + (currentPhysicalDefence * 100.0f) + "%[FFFFFF])[-]\n";
		statsText += "[FFFFFF]Magical Defence " + (base1MagicDefence * 100.0f) + "% ([00FF00]" + (currentMagicDefence * 100.0f) + "%[FFFFFF])[-]\n";
		statsText += "[FFFFFF]Leadership " + (baseLeadership) + " ([00FF00]" + Leadership + "[FFFFFF])[-]\n";
		statsText += "[FFFFFF]Summoning " + (baseSummoningLeadership) + " ([00FF00]" + TotalSummoningLeadership + "[FFFFFF])[-]\n";
		
		return statsText;
	}
	
	
	/// <summary>
	/// Shrinks the CharacterController of stacks not named Player1 according to creature type, so
	/// the body can settle; types not listed keep their shape.
	/// </summary>
	public void MakeDieOnGround()
	{
		//make the collider smaller/different so that they can fall on the floor
		if (gameObject.name == "Player1")
		{
			CharacterController CharControllernpc = GetComponent<CharacterController>();
		}
		else
		{
			CharacterController CharControllernpc = GetComponent<CharacterController>();
			if (CharControllernpc)
			{
				switch (CreatureType)
				{
					case CREATURETYPE.WITCH:
					case CREATURETYPE.WIZARD:
					case CREATURETYPE.GOLEM:
					case CREATURETYPE.NYMPH:
					case CREATURETYPE.ARCHER:
					case CREATURETYPE.KNIGHT:
					case CREATURETYPE.NECROMANCER:
					case CREATURETYPE.SKELETONKNIGHT:
					case CREATURETYPE.WYVERN:
					case CREATURETYPE.MUMMY:
					case CREATURETYPE.CYCLOPS:
					{
						CharControllernpc.radius = 0.1f;
					}
					break;
					
					case CREATURETYPE.TREEENT:
					{
						CharControllernpc.radius = 0.1f;
						CharControllernpc.height = 2.85f;
					}	
					break;
				
					// Zombies also have the controller centre raised to 1.2.
					case CREATURETYPE.ZOMBIE:
					{
						CharControllernpc.radius = 0.1f;
						CharControllernpc.height = 0.1f;
						Vector3 center = Vector3.zero;
						center.y = 1.2f;
						CharControllernpc.center = center;
					}
					break;
					
					case CREATURETYPE.DAEMON:
					{
						CharControllernpc.radius = 0.1f;
						CharControllernpc.height = 0.1f;
					}
					break;
					
					case CREATURETYPE.OGRE:
					{
						CharControllernpc.radius = 0.1f;
						CharControllernpc.height = 2.85f;
					}
					break;
					
					
					
					case CREATURETYPE.GHOUL:
					case CREATURETYPE.DRAGONBEAST:
					case CREATURETYPE.MANTICORE:
					case CREATURETYPE.HORSE:
					{
						CharControllernpc.radius = 0.1f;
						CharControllernpc.height = 0.1f;
					}
					break;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Prices one unit for stacks not named Player1: Health, plus 25 per point of melee and magic
	/// damage, plus 2 per defence percent, times 1.25 when Health is 250 or more. Health 100, melee
	/// 6, magic 4 and 5% defences give 100+150+100+10+10 = 370. Player1 only gets TotalLeadership
	/// back.
	/// </summary>
	public float CalculateLeadershipOfOne()
	{
		
		if (gameObject.name != "Player1")
		{
			
			leadershipPerUnit = 0.0f;
			leadershipPerUnit += Health;
			leadershipPerUnit += (meleeDamage * 25.0f);
			leadershipPerUnit += (magicDamgePerUnit * 25.0f);
			leadershipPerUnit += ((basePhysicalDefence * 100.0f) * 2.0f);
			leadershipPerUnit += ((base1MagicDefence * 100.0f) * 2.0f);
			
			if (Health < 250)
			{
				leadershipPerUnit *= 1.0f;
			}
			else
			{
				leadershipPerUnit *= 1.25f;
			}
			
			// The cast applies to leadershipPerUnit alone, so the per-unit value is truncated
			// before multiplying: 370.6 with 3 units gives 1110.
			TotalLeadership = (int) leadershipPerUnit * units;
			
		}
		
		return TotalLeadership;
	}
	
	
	/// <summary>
	/// Destroys the HUD panel along with this object.
	/// </summary>
	void OnDestroy()
	{
		DestroyHud();
	}
	
	
	/// <summary>
	/// Waits four end-of-frame steps for the panel to appear, then calls OnEnemyReEnabled and
	/// checks again, stopping after 33 checks (counter 0 to 32).
	/// </summary>
	IEnumerator CheckHud(int counter)
	{
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (!HUDPanel)
		{
			print("NO HUD AFTER 4 FRAMES - creating a HUD");
			OnEnemyReEnabled();
			if (counter < 32)
			{
				StartCoroutine(CheckHud(counter + 1));
			}
		}
	}
	
	//check enabled
	void OnEnable()
	{
		if (!HUDPanel)
		{
			//-on enable we need to re-initialise the HUD panel
			//-can check this bu checking the child of this transform called when its disabled its actually null
			StartCoroutine(CheckHud(0));
		}
	}
}
