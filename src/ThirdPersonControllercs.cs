/*
 * Moves one character every frame, either the player's leader or a party follower or summon. It
 * turns keyboard axes, camera direction and enemy-facing state into a direction and speed, and
 * passes them with gravity and jumping to the CharacterController. Update handles, in order, the
 * mount key, the dying countdown, the summon timer, a pending melee hit, ApplyEffects,
 * DoNextAction and then movement when not mounted. Combat actions go from DoNextAction or
 * FaceAndStartAttack into StartMeleeAttack, resolved later by DoAttackHitCalculation, or into
 * CastSpell, whose DelayCastSpell coroutine spawns projectiles, breath, buffs or summons. The
 * attacking and castingSpell flags allow one action at a time, and Party and EnemyParty come from
 * a "Godject" object found in Awake. Mounting parents the rider under the steed's MountPoint and
 * links the two controllers through Steed and Rider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("TalviTor scripts/third person controller")]
public class ThirdPersonControllercs : MonoBehaviour {
	
	/// <summary>
	/// NPC makes ApplyEffects zero all movement input. PLAYERCONTROLLED reads the input axes unless
	/// the character is tanking or attacking.
	/// </summary>
	public enum AISTATE { PLAYERCONTROLLED, NPC}

	/// <summary>
	/// UpdateSmoothedMovementDirection assigns Idle or Running, and DidJump assigns Jumping.
	/// </summary>
	private enum CharacterState { Idle, Walking, Trotting, Running, Jumping }

	/// <summary>
	/// Wraps the private selector field. Start creates a hidden selector child from the prefab
	/// holder when none was assigned.
	/// </summary>
	public GameObject Selector
	{
		get { return selector; }
		set { selector = value; }
	}

	public float UpdateRatePerSecond = 0.1f;

	private const int MAX_OLD_POS = 10;
	private float CurrentUpdateTime;
	/// <summary>
	/// Counts down in Update while BeingSummoned is set. PlaySummonRitual refills it from
	/// InitialSummonTime, so a new summon stays disabled for 5 seconds by default.
	/// </summary>
	private float CurrentSummonTime = 5.0f;
	private float InitialSummonTime = 5.0f;
	private float position_timer = 0.5f;
	private float dt;
	public float position_timer_reset = 0.5f;

	public AISTATE aiState = AISTATE.PLAYERCONTROLLED;

	private Vector3[] old_pos = new Vector3[MAX_OLD_POS];
	/// <summary>
	/// While true, isDisabled reports the character as disabled. This blocks jumping and horizontal
	/// motion, and it stops other units from mounting it.
	/// </summary>
	private bool BeingSummoned = false;

	public TrailRenderer trailRenderer;
	public GameObject hitEffect;
	/// <summary>
	/// The transform a follower keeps close to. When it is null, stayNearPlayer does nothing, and
	/// DoAction never starts an automatic melee approach without a projectile.
	/// </summary>
	public Transform stayNear = null;
	/// <summary>
	/// While true, UpdateSmoothedMovementDirection steers toward enemyDirection instead of camera
	/// forward. It clears on user input or when FacingTime runs out.
	/// </summary>
	public bool FacingEnemy = false;
	public bool MoveTowardsEnemy = false;
    /// <summary>
    /// Delay in seconds between StartMeleeAttack and the hit check. attackHitTime is reloaded from
    /// it and counted down in Update.
    /// </summary>
    public float attackHitResetTime = 0.3f;
	private float attackHitTime = 0.3f;
	/// <summary>
	/// While either flag is set, StartMeleeAttack, CastSpell and DoNextAction's dispatch return
	/// early, so only one action runs at a time. DoAttackHitCalculation clears attacking, and
	/// DelayResetSpell clears castingSpell.
	/// </summary>
	private bool attacking = false;
 	private bool castingSpell = false;
	private Animator anim;
	private AnimatorStateInfo currentBaseState;
	/// <summary>
	/// Last x-z sample used by isArmyMoving to tell whether the character is actually getting
	/// anywhere. It is reset to the origin whenever the check does not apply.
	/// </summary>
	private Vector3 oldPosition;
	private Animation _animation;
	public float animSpeed = 1.5f;
	private float moveTimer = 1;
	private float MAXmoveTimer = 1;
	
	/// <summary>
	/// When set, input axes are ignored and each frame calls WalkTowardsandStartMeleeAttack.
	/// targetSpeed is then not multiplied by runSpeed, so it stays at most 1. It is cleared when
	/// the target dies or drifts past 65 units, and on resurrection.
	/// </summary>
	public bool Tanking = false;
	/// <summary>
	/// Current enemy or friendly target for melee, spells and buffs. DoNextAction re-checks it
	/// every frame.
	/// </summary>
	public Transform targetTransform = null;
	/// <summary>
	/// Selects what CastSpecial does.
	/// </summary>
	public SPECIALS special = SPECIALS.NONE;

	/// <summary>
	/// StartDying sets Dying and a 10 second timer, and Update turns it into Dead when that runs
	/// out. Either flag makes isAlive false and isDisabled true.
	/// </summary>
	private bool Dying = false;
	private bool Dead = false;

	// The speed when walking
	public float walkMaxAnimationSpeed = 0.75f;
	// when trotting
	public float trotMaxAnimationSpeed = 1.0f;
	// when running
	public float runMaxAnimationSpeed = 1.0f;
	// when jumping
	public float jumpAnimationSpeed = 1.0f;
	// when landing
	public float landAnimationSpeed = 1.0f;
	
	// The current move direction in x-z
	private Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// Normalized x-z direction toward the target, used as the facing goal while FacingEnemy is
	/// set.
	/// </summary>
	private Vector3 enemyDirection = Vector3.zero;
	/// <summary>
	/// Starts far out so melee-range tests fail until WalkTowardsandStartMeleeAttack measures the
	/// real gap to the target's collider.
	/// </summary>
	private float enemyDist = 1000.0f;
	
	/// <summary>
	/// The queued action that DoNextAction retries every frame until something resets it to NONE.
	/// </summary>
	[HideInInspector]
	public ACTIONS LastRequestedAction = ACTIONS.NONE;

	/// <summary>
	/// Timed effects on this character. ApplyEffects lowers each Duration by the frame time, undoes
	/// an effect's changes when it expires, and removes it.
	/// </summary>
	public List<EffectBase> EffectList = new List<EffectBase>();

	/// <summary>
	/// Awake fills these from the "Godject" object. Most methods use partyScript or enemyParty
	/// without a null check.
	/// </summary>
	private GameObject godject;
	private Party partyScript;
	private EnemyParty enemyParty;
	private bool InCombat = false;

	// prevents broken facing of enemies if user input is detected
	private float FacingTime;

	/// <summary>
	/// Holds the first instance named "Player1". That instance survives scene loads, and later ones
	/// destroy themselves in Awake.
	/// </summary>
	[HideInInspector]
	public static ThirdPersonControllercs tpcPlayer;

	/// <summary>
	/// The CombatStats on the same object. It supplies class, units, damage and leadership values
	/// and is used almost everywhere.
	/// </summary>
	private CombatStats myStats;

	/// <summary>
	/// Seconds left before Dying turns into Dead. StartDying and ResurrectFromDead both set it to
	/// 10, which replaces the inspector value before any countdown.
	/// </summary>
	public float dyingTime = 13.0f;

	/// <summary>
	/// Start overwrites this with a direct child named "ProjectilePoint". If there is none,
	/// DelayCastSpell uses a point one unit ahead and 1.5 units up.
	/// </summary>
	public Transform ProjectilePoint;
    /// <summary>
    /// projectile serves DAMAGE and disableprojectile serves DISABLE. Whether each is set also
    /// decides between casting at range and closing to melee in DoAction and FaceAndStartAttack.
    /// </summary>
    public Rigidbody projectile;
    public Rigidbody disableprojectile;
    /// <summary>
    /// When set and the target is within 10 units, DAMAGE spawns this breath and deals three area
    /// pulses instead of firing a projectile.
    /// </summary>
    public GameObject BreathPrefab;
	public Transform BreathParent;
    public GameObject BreathParticleEffect;

    /// <summary>
    /// Per-frame forward and sideways input, from -1 to 1. ApplyEffects writes them, slow effects
    /// scale them, and the facing and tanking logic overrides them.
    /// </summary>
    private float vert_speed;
	private float horiz_speed;
	private float highest_vert_speed = 0f;
	/// <summary>
	/// Points at the most recently added shield. It is cleared when any shield effect expires.
	/// </summary>
	public EffectBase ShieldEffect;

    private GameObject selector;

    /// <summary>
    /// Found in Start from the "PrefabHolder" object. It supplies the Selector and ShieldBreak
    /// prefabs.
    /// </summary>
    private PrefabHolderScript prefabHolderScript;
    
	/// <summary>
	/// Recomputed each frame in Update and ApplyEffects. While true, enemy facing is cancelled and
	/// follower auto-actions such as melee approach are held back.
	/// </summary>
	private bool userInput = false;
	
	// Speeds
	public float walkSpeed = 2.0f;
	public float trotSpeed = 4.0f;
	/// <summary>
	/// runSpeed scales the grounded target speed, and walkSpeed only sets thresholds. Start copies
	/// all three into base fields so speed effects can scale them and later restore them.
	/// </summary>
	public float runSpeed = 6.0f;
	
	/// <summary>
	/// Added to inAirVelocity for each second of held input while airborne. Update adds
	/// inAirVelocity to the motion and clears it on landing.
	/// </summary>
	public float inAirControlAcceleration = 3.0f;
	
	// How high do we jump when pressing jump and letting go immediately
	public float jumpHeight = 0.5f;
	
	// The gravity for the character
	public float gravity = 20.0f;
	
	/// <summary>
	/// Lerp factor per second for moveSpeed. At 60 fps, 10 × 0.0167 ≈ 0.17, so about a sixth of the
	/// gap to the target speed closes each frame.
	/// </summary>
	public float speedSmoothing = 10.0f;
	/// <summary>
	/// Degrees per second allowed for turning once moveSpeed reaches 90% of walkSpeed. 500 gives
	/// about 8.3 degrees per frame at 60 fps.
	/// </summary>
	public float rotateSpeed = 500.0f;
	public float trotAfterSeconds = 3.0f;
	
	public bool canJump = true;
	
	/// <summary>
	/// jumpRepeatTime is the minimum gap after the last jump. jumpTimeout is how long a jump press
	/// stays buffered before landing. groundedTimeout is the grace period used by
	/// IsGroundedWithTimeout.
	/// </summary>
	private float jumpRepeatTime = 0.05f;
	private float jumpTimeout = 0.15f;
	private float groundedTimeout = 0.25f;
	
	// The camera doesnt start following the target immediately but waits for a split second to avoid too much waving around.
	private float lockCameraTimer = 0.0f;
	/// <summary>
	/// Vertical velocity. It is zeroed while grounded, reduced by gravity in the air, and set by
	/// ApplyJumping at takeoff.
	/// </summary>
	private float verticalSpeed = 0.0f;
	private float moveSpeed = 0.0f;
	/// <summary>
	/// Result of the last controller.Move. IsGrounded reads it, so grounding always reflects the
	/// previous Move call.
	/// </summary>
	private CollisionFlags collisionFlags;
	private bool jumping = false;
	private bool jumpingReachedApex = false;
	
	private bool movingBack = false;
	private bool isMoving = false;
	private float walkTimeStart = 0.0f;
	// Height we jumped from (Used to determine for how long to apply extra jump power etc.	
	private float lastJumpStartHeight = 0.0f;
	/// <summary>
	/// Starts at -10 so no press is buffered at startup. DidJump sets it back to -10 to consume the
	/// press.
	/// </summary>
	private float lastJumpButtonTime = -10.0f;
	private float lastJumpTime = -1.0f;	
	private float lastGroundedTime = 0.0f;
	private Vector3 inAirVelocity = Vector3.zero;
	
	/// <summary>
	/// Instances this summoner has spawned. Their "(Clone)" suffix is stripped so CanISummon can
	/// match them to prefabs by name.
	/// </summary>
	public List<GameObject> SummonedCreatures = new List<GameObject>();

	// base speeds that effect manipulate
	private float baseWalkSpeed;
	/// <summary>
	/// Captured in Start from the inspector speeds. SPEED effects multiply these and restore them
	/// on expiry.
	/// </summary>
	private float baseTrotSpeed;
	private float baseRunSpeed;

	private CharacterState _characterState;
	/// <summary>
	/// On a rider, mounted and Steed are set. On the mount's own controller, Rider points back at
	/// the rider. A non-null Rider changes facing and approach rules and skips isArmyMoving's stuck
	/// check.
	/// </summary>
	public bool mounted = false;
	public GameObject Steed = null;
	public GameObject Rider = null;
	/// <summary>
	/// Activated while mounted and deactivated on dismount.
	/// </summary>
	public GameObject EyeBloom = null;
	
	// Awake is always called before any Start functions
	void Awake() {
		// For the player's party don't delete on changing levels
		if (gameObject.name == "Player1") {
			// The first "Player1" becomes the persistent singleton. Any later instance with that
			// name destroys itself and returns before the rest of initialisation runs.
			if (tpcPlayer == null)
			{
				DontDestroyOnLoad(gameObject);
				tpcPlayer = this;
			}
			else if (tpcPlayer != this)
			{
				Destroy(gameObject);
				return;
			}
		} else {
			// Every other character also persists across scene loads.
			DontDestroyOnLoad(transform.gameObject);
		}

		// Starts moveDirection at the object's forward, so LookRotation in Update has a non-zero
		// vector before any input arrives.
		moveDirection = transform.TransformDirection(Vector3.forward);

		// Assumes the scene contains an object named "Godject" carrying both Party and EnemyParty.
		godject = GameObject.Find("Godject");
		partyScript = godject.GetComponent<Party>();
		enemyParty = godject.GetComponent<EnemyParty>();
		
		anim = this.GetComponent<Animator>();

		moveSpeed = 0f;
		
 		position_timer = position_timer_reset;

		myStats = gameObject.GetComponent<CombatStats>();
	}

    /// <summary>
    /// Started from Start. After 0.2 seconds it passes a negligible heal through ChangeHealth.
    /// </summary>
    IEnumerator DelayFixHealthBars() {
        yield return new WaitForSeconds(0.2f);

        myStats.ChangeHealth(0.001f, DAMAGETYPE.MAGIC);
    }

    // Use this for initialization.
    void Start() {

        // Start requires an object named "PrefabHolder" in the scene.
        var go = GameObject.Find("PrefabHolder");
        prefabHolderScript = go.GetComponent<PrefabHolderScript>();

        // Transform.Find matches only direct children here, not deeper descendants.
        ProjectilePoint = transform.Find("ProjectilePoint");

        if (!Selector)
        {
            // The selector is created inactive, as a child of this character, at its current pose.
            Selector = (GameObject)Instantiate(prefabHolderScript.Selector, transform.position, transform.rotation);
            Selector.transform.parent = transform;
            Selector.SetActive(false);
        }

		oldPosition = new Vector3(0, 0, 0); // Old position 
	
		// Finds player1 in level and mounts ogre 
		if (gameObject == partyScript.thePlayer) {
			GameObject mountUnit = GameObject.Find("ogreMount");
			if (mountUnit) {
				MountUnit(mountUnit);
			}
		}
		
		// Started here and not in Awake, so the delayed health change runs after Start has
		// finished.
		StartCoroutine( DelayFixHealthBars() );
		
		// Sets the walking speeds
		baseWalkSpeed = walkSpeed;
		// Taken after inspector values are applied, so SPEED effects scale and restore the
		// configured speeds.
		baseTrotSpeed = trotSpeed;
		baseRunSpeed = runSpeed;

		// Runs DisableTrail once at start, so the trail is marked off until the first melee swing.
		if (trailRenderer) {
			StartCoroutine(DisableTrail(trailRenderer));
		}
	}
	
	/// <summary>
	/// Scans from newest to oldest. It returns the most recently added effect of that type, or null
	/// if there is none.
	/// </summary>
	public EffectBase HasEffect(EFFECTS eff) {
		for (int i = EffectList.Count - 1; i >= 0 ; i--) {
			if (EffectList[i].effectType == eff) {
				return EffectList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A shield is also referenced by ShieldEffect. A newer shield replaces that reference, but
	/// the older entry stays in the list.
	/// </summary>
	public void AddToEffectList(EffectBase effBase) {
		if (effBase.effectType == EFFECTS.SHIELD) {
			ShieldEffect = effBase;
		}

		EffectList.Add(effBase);
	}

	/// <summary>
	/// Sets this frame's movement input from AI state and keys, then applies and ages every timed
	/// effect. Update calls it before DoNextAction and movement, which read the values it sets.
	/// </summary>
	public void ApplyEffects() {
		// NPCs and dying characters get no movement input at all.
		if (aiState == AISTATE.NPC || Dying) {
			vert_speed = 0;
			horiz_speed = 0;
			highest_vert_speed = 0;
		}
		else if ((attacking) && (gameObject != partyScript.thePlayer)) {
			vert_speed = 0.05f;
			horiz_speed = 0.05f;
			highest_vert_speed = 0.05f;
		}
		else {
			// Full forward is the default. When Tanking, it stays at 1 and
			// UpdateSmoothedMovementDirection aims it at the target.
			vert_speed = 1f;
			horiz_speed = 1f;
			highest_vert_speed = 1f;

			if (!Tanking) {
				vert_speed = Input.GetAxis("Vertical");
				horiz_speed =Input.GetAxis("Horizontal");
				// Either axis beyond a 0.1 dead zone counts as user input and stops the whole
				// party facing its enemy.
				if ((vert_speed > 0.1f) || (horiz_speed > 0.1f) || (vert_speed < -0.1f) || (horiz_speed < -0.1f)) {
					userInput = true;
					partyScript.setPartyFacingEnemy(false);
				}
				else {
					userInput = false;
				}
				
				// Block movement if we are using a spell which should be stationary
				if (myStats.Class == CLASS.WIZARD) {
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
						userInput = false;
						horiz_speed = 0f;
						vert_speed = 0f;
					}
				}
				if (myStats.Class != CLASS.WIZARD) {
					if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.Z)) {
						userInput = false;
						horiz_speed = 0f;
						vert_speed = 0f;
					}
				} 
			}
		}
			
		// Walks backwards so RemoveAt(i) does not skip the next entry. SLOW multiplies input each
		// frame, so a currentSlow of 0.5 turns 1 into 0.5.
		for (int i = EffectList.Count - 1; i >= 0 ; i--) {
			switch(EffectList[i].effectType) {
				case EFFECTS.SLOW:
					EffectSlow eff = (EffectSlow) EffectList[i];
					vert_speed  *= eff.currentSlow;
					horiz_speed  *= eff.currentSlow;
					highest_vert_speed  *= eff.currentSlow;
				break;
				case EFFECTS.SPEED:
					EffectSpeed speedEffect = (EffectSpeed) EffectList[i];
					// Scales the base speeds rather than the current ones, so the effect does not
					// compound across frames. A base run of 6 with currentSpeed 1.5 gives 9 every
					// frame.
					walkSpeed = baseWalkSpeed * speedEffect.currentSpeed;
					trotSpeed = baseTrotSpeed * speedEffect.currentSpeed;
					runSpeed = baseRunSpeed * speedEffect.currentSpeed;
				break;
			}
			// Every effect ages by frame time. When Duration drops below 0, its type-specific undo
			// runs and the entry is removed.
			EffectList[i].Duration -= Time.deltaTime;
			if (EffectList[i].Duration < 0f) {
				switch(EffectList[i].effectType) {
					// Shield expiry zeroes the shield value and bar, hides the bar, and spawns a
					// ShieldBreak effect as a child.
					case EFFECTS.SHIELD:
						ShieldEffect = null;
		                myStats.shield = 0f;
						var go=(GameObject)Instantiate( prefabHolderScript.ShieldBreak, transform.position, transform.rotation );
						go.transform.parent=transform;
						myStats.SetShieldBar(0.0f);
						if (myStats.ShieldBar) myStats.ShieldBar.gameObject.SetActive(false);
					break;
					case EFFECTS.ARMOUR:
						// Removes the 0.25 defence that DelayCastSpell adds when an armour buff is
						// first applied.
						myStats.currentMagicDefence -= 0.25f;
						myStats.currentPhysicalDefence -= 0.25f;
						var armourBreak=(GameObject)Instantiate( prefabHolderScript.ShieldBreak, transform.position, transform.rotation );
						armourBreak.transform.parent=transform;
					break;
					case EFFECTS.SLOW:
						EffectSlow eff = (EffectSlow) EffectList[i];
						vert_speed  *= eff.currentSlow;
						horiz_speed  *= eff.currentSlow;
						highest_vert_speed  *= eff.currentSlow;
					break;
					case EFFECTS.SPEED:
						// Restores the speeds captured in Start.
						walkSpeed = baseWalkSpeed;
						trotSpeed = baseTrotSpeed;
						runSpeed = baseRunSpeed;
					break;
				}
				EffectList.RemoveAt(i);
			} 
		}
	}
	
	/// <summary>
	/// Only SLOW entries count as bad here. They are removed newest first.
	/// </summary>
	public void RemoveBadEffects() {
		// Remove bad effects related to the party!
		for (int i = EffectList.Count - 1; i >= 0 ; i--) {
			EFFECTS effType = EffectList[i].effectType;
			switch(effType) {
				case EFFECTS.SLOW: 
					EffectList.RemoveAt(i);
				break;
			}
		}
		
	}


	/// <summary>
	/// Returns false only for a character that should be moving (moving, not disabled, no rider,
	/// not attacking, and in combat or under input) but barely changed x-z position. Every other
	/// case reports true.
	/// </summary>
	private bool isArmyMoving() {
		if ((isMoving) && (!isDisabled()) && (Rider == null) && (!attacking)) {
			if ((InCombat) || (userInput)) 
			{
				// Check if we actually are moving somewhere                      
				Vector3 newPosition = transform.position;
				Vector3 v = newPosition - oldPosition;
				v.y = 0f;
				// A displacement under Time.deltaTime × 0.5, about 0.008 units at 60 fps, counts
				// as stuck. oldPosition is then not advanced, so the next frame measures from the
				// same point.
				if (v.magnitude < Time.deltaTime * 0.5f) {
					moveTimer = 0;
					return false;
				}
				oldPosition = newPosition;
				return true;
			}
		}
		// When the check does not apply, the result is true and oldPosition resets to the origin.
		moveTimer = MAXmoveTimer;
		oldPosition = new Vector3(0, 0, 0); // Old position  
		return true;
	}

	// if needed stay near player
	private bool stayNearPlayer() {
		// Runs only for followers with stayNear set that are not tanking. It returns false when it
		// has taken over steering by setting moveDirection and moveSpeed, and the caller then
		// skips its normal input handling.
		if ((stayNear) && (!Tanking)) {
			Vector3 v = stayNear.position - transform.position; 
			float distance = v.magnitude;
			// For a stuck follower more than 7 units away, it pushes the transform directly 0.8
			// units (ogres and dragon beasts) or 0.5 units per frame toward stayNear, bypassing
			// the controller. Between 1.7 and 7 units it buffers a jump press instead.
			if (!isArmyMoving()) {
				if (distance > 7.0f) {
					v.y = 0f;
					moveDirection = v.normalized;

					if ((myStats.CreatureType == CREATURETYPE.OGRE) || (myStats.CreatureType == CREATURETYPE.DRAGONBEAST)) {  
						transform.position += moveDirection * 0.8f;
					} else {
						transform.position += moveDirection * 0.5f;
					}	
			}
			else if (distance > 1.7f) {
				lastJumpButtonTime = Time.time;
				ApplyJumping();
			}
		}
			// Beyond 42 units the follower teleports to within 4 units of the party's thePlayer,
			// not of stayNear.
			if (distance > 42.0f) {
				TelePortToPlayer();
			} 
			// The catch-up distance is 20 units in combat and CombatStats.STAYNEARDIST otherwise.
			// Beyond it, the follower heads straight at stayNear with moveSpeed forced to 10.
			if (InCombat) {
				if (distance > 20.0f)
				{
					v.y = 0f;
					moveDirection = v.normalized;
					moveSpeed = 10f;
					return false;
				}
			} else {
				if (distance > CombatStats.STAYNEARDIST)
				{
					v.y = 0f;
					moveDirection = v.normalized;
					moveSpeed = 10f;
					return false;
				}
			}	
		}
		return true;
	}

	/// <summary>
	/// Builds the target direction from camera forward or enemyDirection, combines it with
	/// horiz_speed and vert_speed, then turns and smooths moveDirection and moveSpeed. It also
	/// feeds the animator's moveSpeed and Direction parameters.
	/// </summary>
	void UpdateSmoothedMovementDirection() {
		
		// if needed stay near player
		if ( !stayNearPlayer() ) {
			anim.SetFloat("moveSpeed", moveSpeed);
			anim.SetFloat ("Direction",  horiz_speed);
			return;
		}
		
		// using the wasd keys
		Transform cameraTransform = Camera.main.transform;
		bool grounded = IsGrounded();

		// Tanking removes strafing and chases the target every frame.
		if (Tanking) {
			horiz_speed = 0;
			WalkTowardsandStartMeleeAttack();	
		} 
		
		// Get the current 'base' state of the animator, and store it in stateInfo.
		currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
			
		Vector3 targetDirection = new Vector3();
		// User input cancels facing. Otherwise, inside melee range the character keeps its forward
		// once it lies within 0.13 of enemyDirection on both x and z. Until then targetDirection
		// stays zero, so only horiz_speed can produce a direction.
		if (FacingEnemy) {
			if (userInput) {
				SetFacingEnemy(false);
		} else {
			if (enemyDist < CombatStats.MELEERANGE) {
				Vector3 dir = transform.forward;
				// For example, forward (0, 0, 1) against an enemy direction of (0.1, 0, 0.99)
				// passes, and vert_speed 0.1 still stays at the isMoving threshold rather than
				// above it.
				if ((dir.x > (enemyDirection.x - 0.13f)) && (dir.x < (enemyDirection.x + 0.13f)) && (dir.z > (enemyDirection.z - 0.13f)) && (dir.z < (enemyDirection.z + 0.13f))) {
					targetDirection = dir;
					vert_speed = 0.1f;
				} 								
			} else {
				// Always keep facing towards enemy
				targetDirection = enemyDirection;
				// Non-leader, unmounted units beyond melee range chase at full input 1, and others
				// creep at 0.1.
				if (MoveTowardsEnemy) {
					if (vert_speed <= 0.1f) {
						if ((gameObject != partyScript.thePlayer) && (Rider == null) && (enemyDist > CombatStats.MELEERANGE)) {
							vert_speed = 1f;
						} else {
							vert_speed = 0.1f;	
						}
					}
				} else {
					// 0.11 is just above the 0.1 threshold, so isMoving is true and the unit turns
					// toward the enemy at a small speed: 0.11 × runSpeed 6 gives a target of 0.66.
					vert_speed = 0.11f;
				}
			}
				
			// FacingTime counts down here, and SetFacingEnemy(true) refills it. Facing ends when
			// it reaches 0.
			FacingTime -= Time.deltaTime;
			if (FacingTime <= 0f) {
				SetFacingEnemy(false);
			}   
		}
			
		} else {
			// otherwise the target direction is the direction the camera is facing
			targetDirection = cameraTransform.TransformDirection(Vector3.forward); 
		}
			
			// Forward vector relative to the camera along the x-z plane	
			targetDirection.y = 0f;
			// Flattened onto x-z. right is forward turned 90 degrees clockwise seen from above, so
			// (0, 0, 1) gives (1, 0, 0).
			targetDirection = targetDirection.normalized;
			Vector3 right = new Vector3(targetDirection.z, 0, -1 * targetDirection.x);
						
			// Are we moving near backward?
			if (vert_speed < -0.2f) {
			movingBack = true;
			} else {
				movingBack = false;
			}
	
			// We store speed and direction separately,
			// so that when the character stands still we still have a valid forward direction
			// moveDirection is always normalized, and we only update it if there is user input.
			bool wasMoving = isMoving;
			// The 0.1 dead zone here matches the one in ApplyEffects.
			isMoving = Mathf.Abs (horiz_speed) > 0.1f || Mathf.Abs(vert_speed) > 0.1f;
			
			// Target direction relative to the camera
			Vector3 targetDirectionN = horiz_speed * right + vert_speed * targetDirection;
			
			// Grounded controls
			if (grounded)
			{ 
				// Lock camera for short period when transitioning moving & standing still
				lockCameraTimer += Time.deltaTime;
				// Restarts the camera lock timer whenever the character switches between moving
				// and standing.
				if (isMoving != wasMoving) {
					lockCameraTimer = 0.0f;
				}

				// We store speed and direction separately,
				// so that when the character stands still we still have a valid forward direction
				// moveDirection is always normalized, and we only update it if there is user input.
				if (targetDirectionN != Vector3.zero) {
					// Below 90% of walkSpeed (1.8 by default) the direction snaps. Faster than
					// that, it turns toward the input by at most rotateSpeed degrees per second.
					if (moveSpeed < walkSpeed * 0.9f  && grounded) {
						moveDirection = targetDirectionN.normalized;
					} else {
						moveDirection = Vector3.RotateTowards(moveDirection, targetDirectionN, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
						moveDirection = moveDirection.normalized; // prevents slide upwards if going down hill
					}
				}

				// Smooth the speed based on the current target direction
				float curSmooth = speedSmoothing * Time.deltaTime;
				
				// Choose target speed
				//* We want to support analog input but make sure you cant walk faster diagonally than just forward or sideways
				float targetSpeed = Mathf.Min(targetDirectionN.magnitude, 1.0f);
				
				// Input of horiz 1 and vert 1 has magnitude about 1.41, which Mathf.Min clamps to
				// 1, so diagonals are not faster.
				_characterState = CharacterState.Idle;
			
				// Pick speed modifier
				if (!Tanking)
				{
					// With runSpeed 6 a full input targets 6. A tanking character keeps a target
					// of at most 1.
					targetSpeed *= runSpeed;
					_characterState = CharacterState.Running;
				}
				
				// Mathf.Lerp clamps its factor to 1, so at very low frame rates moveSpeed jumps
				// straight to the target.
				moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);

				// Reset walk time start when we slow down
				if (moveSpeed < walkSpeed * 0.3f) {
					walkTimeStart = Time.time;
				}
			}
			else
			{
				// In air controls
				// Lock camera while in air
				if (jumping)
				{
					// While jumping, the camera lock stays reset.
					lockCameraTimer = 0.0f;	
				}
				
				// In the air, input only accelerates inAirVelocity and moveDirection is left
				// alone.
				if (isMoving) {
					inAirVelocity += targetDirectionN.normalized * Time.deltaTime * inAirControlAcceleration;
				}

			}
			
			anim.SetFloat("moveSpeed", moveSpeed);
			anim.SetFloat ("Direction",  horiz_speed);
}

	/// <summary>
	/// Starts a jump only if jumpRepeatTime has passed since the last one, the character is not
	/// disabled, is grounded, canJump is set, and jump was pressed within jumpTimeout. Update calls
	/// it after ApplyGravity, so the grounded reset of verticalSpeed does not cancel the takeoff.
	/// </summary>
	void ApplyJumping()
	{
		// Prevent jumping too fast after each other
		if (lastJumpTime + jumpRepeatTime > Time.time) {
			return;
		}

		if (isDisabled()) {
			return;
		}

		if (IsGrounded() && canJump && Time.time < lastJumpButtonTime + jumpTimeout)
		{
			// Jump
			// - Only when pressing the button down
			// - With a timeout so you can press the button slightly before landing		
			verticalSpeed = CalculateJumpVerticalSpeed (jumpHeight);
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Marks the apex once a rising jump's speed reaches 0 and clears the Jumping animation flag.
	/// After that, vertical speed is zeroed when grounded or lowered by gravity × frame time in the
	/// air.
	/// </summary>
	void ApplyGravity()
	{
		if (jumping && !jumpingReachedApex && verticalSpeed <= 0.0f) {
			jumpingReachedApex = true;
			anim.SetBool("Jumping", false);
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}

		if (IsGrounded()) {
			verticalSpeed = 0f;
		} else {
			verticalSpeed -= gravity * Time.deltaTime;		
		}
	}
	
	/// <summary>
	/// Uses v = √(2gh), the launch speed that reaches height h under constant gravity g.
	/// </summary>
	float CalculateJumpVerticalSpeed (float targetJumpHeight) {
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}
	
	/// <summary>
	/// Reached through SendMessage from ApplyJumping. It records the jump start and consumes the
	/// buffered press.
	/// </summary>
	void DidJump ()
	{
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;
		lastJumpStartHeight = transform.position.y;
		lastJumpButtonTime = -10f;
		
		_characterState = CharacterState.Jumping;
		anim.SetBool("Jumping", true);
	}
	
    /// <summary>
    /// Searches the object itself and its active descendants. It returns the first one with a
    /// matching name, or null.
    /// </summary>
    public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
    {
        Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.gameObject.name == withName) return t.gameObject;
        }
        return null;
    }

	/// <summary>
	/// Does nothing if already mounted, if the mount is disabled, or if LevelSettings forbids
	/// mounting. Without a "MountPoint" descendant it also changes nothing. Otherwise it snaps and
	/// parents the rider to that point, links Steed and Rider, and shrinks the controller to 0.6
	/// height.
	/// </summary>
	public void MountUnit(GameObject mountUnit) {
		if (mounted) {
			return;
		}

		if (mountUnit) {
			ThirdPersonControllercs tpcMountUnit = mountUnit.GetComponent<ThirdPersonControllercs>();
			// The mount must carry this same component, because its disabled state and Rider link
			// are used.
			if (tpcMountUnit.isDisabled()) {
				return;
			}
		}
		
		// When no LevelSettings object exists, mounting is allowed.
		GameObject ls = GameObject.Find("LevelSettings");
		if (ls) {
			LevelSettings lss = ls.GetComponent<LevelSettings>();
			if (!lss.CanMount()) {
				Inventory.Inv.setHelpBox("Can't mount unit in here!",false);
				return;
			}
		}
		
        GameObject mountPosition = getChildGameObject(mountUnit, "MountPoint");
		if (mountPosition) {
			transform.position = mountPosition.transform.position;	
			transform.rotation = mountUnit.transform.rotation;
			transform.parent = mountPosition.transform;
			mounted = true;
			
            // CamPos moves from the rider onto the mount, centred on x and z. UnMount looks for it
            // under the mount.
            GameObject CamPos = getChildGameObject(this.gameObject, "CamPos");
            if (CamPos) {
				CamPos.transform.parent = mountUnit.transform;
				Vector3 v = CamPos.transform.localPosition;
				v.x = 0;v.z = 0;
				CamPos.transform.localPosition = v;
			}
			
			if (EyeBloom) {
				EyeBloom.SetActive(true);
			}
			
			Steed = mountUnit;
			ThirdPersonControllercs tpc = mountUnit.GetComponent<ThirdPersonControllercs>();
			tpc.Rider = this.gameObject;
			
			anim.SetBool("Jumping", false);
			anim.SetFloat("moveSpeed", 0f);
			CharacterController controller = GetComponent<CharacterController>();
			if (controller) {
				controller.height = 0.6f;
			}
			
			// These two mounts use the SpreadSit pose with the controller centre raised to 1.85,
			// and all others use Sit.
			if ((mountUnit.name == "MANTICORA") || ( mountUnit.name == "MK_Horse")) {
				anim.SetBool("SpreadSit", true);
				Vector3 v = controller.center;
				v.y = 1.85f;
				controller.center = v;
			} else {
				anim.SetBool("Sit", true);
			}
		}
		
	}

	/// <summary>
	/// Reverses MountUnit when mounted. It detaches, returns CamPos to the rider at a fixed local
	/// height, restores controller height 1.58 and centre 0.85, clears the Steed and Rider links,
	/// and steps the rider off.
	/// </summary>
	public void UnMount() {

		GameObject mountUnit = Steed;
		if (mounted) {
			transform.parent = null;
            GameObject CamPos = getChildGameObject(mountUnit, "CamPos");
            if (CamPos) {
				CamPos.transform.parent = this.transform;
				CamPos.transform.localPosition = new Vector3(0f, 2.320435f, 0f);
			}
			
			if (EyeBloom) {
				EyeBloom.SetActive(false);
			}
		
			mounted = false;
			
			anim.SetBool("Sit", false);
			anim.SetBool("SpreadSit", false);
			CharacterController controller = GetComponent<CharacterController>();
			if (controller) {
				controller.height = 1.58f;
				Vector3 v = controller.center;
				v.y = 0.85f;
				controller.center = v;
			}

			// move back and up
			transform.position += -transform.forward;
			// After moving one unit back along forward, Translate in the default self space lifts
			// the rider 0.4 units.
			transform.Translate(new Vector3(0.0f, 0.4f, 0f));
	
			ThirdPersonControllercs tpc = Steed.GetComponent<ThirdPersonControllercs>();
			tpc.Rider = null;		
			Steed = null;

		}

	}
	
	/// <summary>
	/// Only the party leader can mount by name, and an empty name is ignored.
	/// </summary>
	public void MountByName(string name) {
		if ((name != string.Empty) && (gameObject == partyScript.thePlayer)) {
			GameObject mountUnit = GameObject.Find(name);
			if (mountUnit) {
				MountUnit(mountUnit);
			}
		}
	}
	
	/// <summary>
	/// Revives only if at least one unit remains. It clears the death flags, restores the HUD and
	/// drops any target and tanking.
	/// </summary>
	public void ResurrectFromDead() {
		if (myStats.units >= 1) {
			dyingTime = 10.0f;
			Dying = false;
			Dead = false;
			myStats.SetHud(true);
			anim.SetBool("Dead", false);
			
			targetTransform = null;
			Tanking = false;
		}
	}
	
	// Update is called once per frame.
	void Update() {
		
	    // The M key toggles mounting. Unmounted leaders try "ogreMount" first, then "DragonBeast".
	    // This runs before the Dead check below.
	    if (Input.GetKeyUp(KeyCode.M))
	    {
	        // force unit to mount and demount
	        if (mounted) {
				UnMount();
	        } else if (gameObject == partyScript.thePlayer) {
		        GameObject mountUnit = GameObject.Find("ogreMount");
	    	    if (mountUnit) {
					MountUnit(mountUnit);
	    	    } else {
		        	mountUnit = GameObject.Find("DragonBeast");
			    	if (mountUnit) {
						MountUnit(mountUnit);
			    	}
		        }
	        }
	    }
	    
        // A dead character does nothing else each frame.
        if (Dead) return;

	// When the dying timer ends, the character leaves the party and its icon is removed.
	// Non-leaders lose their HUD and are destroyed.
	if (Dying) {
		dyingTime -= Time.deltaTime;	
		if (dyingTime <= 0.0f) {
			Dead = true;
			partyScript.RemoveFromParty(this.gameObject);
			if (myStats.charIcon) {
				Draggable d = myStats.charIcon.GetComponent<Draggable>();
				d.RemoveIcon(true);
			}
			if (gameObject != partyScript.thePlayer) {
				myStats.DestroyHud();
				Destroy(this.gameObject);
			} else {
				// Player 1 Dead
				SaveLoadManager.SLManager.PreLeveLoad(SaveLoadManager.LOADTYPES.RESTARTING);
			    Application.LoadLevel(Application.loadedLevel); // current level
				// The leader survives the level reload through DontDestroyOnLoad and is revived
				// here with one unit. PositionCharacter then waits two end-of-frame yields before
				// looking up StartPosition.
				myStats.ChangeUnits(1);
				ResurrectFromDead();
				StartWaitForPositionCharacter("StartPosition");
				myStats.ChangeHealth(5000f, DAMAGETYPE.MAGIC); // Make sure we have enough health to reset all healthbars.
				partyScript.SetInCombat(false);
			}
		}
	}
	
	// Clears the summoning animation and the disabled state after the ritual time.
	if (BeingSummoned) {
		CurrentSummonTime-=Time.deltaTime;
		if (CurrentSummonTime<=0.0f) {
			BeingSummoned = false;
			anim.SetBool("Summoning", false);
		}
	}
		
	// Reset each frame. A jump press is buffered and briefly counts as input.
	userInput = false;
    if (Input.GetButtonDown("Jump")) {
        lastJumpButtonTime = Time.time;
		userInput = true;
    }
	
    // The melee hit resolves once attackHitTime reaches 0.
    if (attacking) {
		attackHitTime -= Time.deltaTime;
       	if (attackHitTime <= 0.0f) {
			DoAttackHitCalculation();
		}
	}
	
	// Effects must run first, because they set the input that DoNextAction and movement read.
	ApplyEffects();
		
	// Called with no new request, so it only continues LastRequestedAction.
	DoNextAction(false, null, ACTIONS.NONE);
		
	// Mounted riders skip their own movement, since they ride along as children of the MountPoint.
	if (!mounted) {
		if (!Dying) {
			UpdateSmoothedMovementDirection();
		}
		
                // Apply gravity
		ApplyGravity ();
		
                // Apply jumping logic
		ApplyJumping ();
		
                // Calculate actual motion
		Vector3 movement = moveDirection * moveSpeed + new Vector3 (0, verticalSpeed, 0) + inAirVelocity;
		// Velocity becomes this frame's displacement. moveSpeed 6 forward at 60 fps gives 0.1
		// units.
		movement *= Time.deltaTime;
		
                // Move the controller
		CharacterController controller = GetComponent<CharacterController>();
		// Disabled characters lose horizontal motion but keep vertical motion, so they still fall.
		if (isDisabled()) {
                    movement.x = 0;
                    movement.z = 0;
		}
		// Stored flags drive IsGrounded for the next checks and frames.
		collisionFlags = controller.Move(movement);                

                // Set rotation to the move direction	
		if (IsGrounded())
		{
                    // On the ground the character faces moveDirection. In the air it faces its
                    // horizontal motion when that motion's squared length exceeds 0.001.
                    transform.rotation = Quaternion.LookRotation(moveDirection);			
		}
		else
		{
                    Vector3 xzMove = movement;
                    xzMove.y = 0;
                    if (xzMove.sqrMagnitude > 0.001f)
                    {
                        transform.rotation = Quaternion.LookRotation(xzMove);
                    }
		}			
		
                // We are in jump mode but just became grounded
		if (IsGrounded())
		{
                    // Landing clears the jump flag and in-air drift and stamps lastGroundedTime.
                    // DidLand is sent only if a jump was in progress.
                    anim.SetBool ("Jumping", false);

                    lastGroundedTime = Time.time;
                    inAirVelocity = Vector3.zero;
                    if (jumping) 
                    {
                        jumping = false;					
			// add in land animation
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
                    }
		}

	}
}

	float GetSpeed () {
		return moveSpeed;
	}

	bool IsJumping () {
		return jumping;
	}

	/// <summary>
	/// True only if the last Move touched something below.
	/// </summary>
	bool IsGrounded () {
		return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
	}

	Vector3 GetDirection () {
		return moveDirection;
	}

	bool IsMovingBackwards () {
		return movingBack;
	}

	float GetLockCameraTimer () {
		return lockCameraTimer;
	}

	/// <summary>
	/// Reads raw axes directly and is independent of the isMoving field. Their absolute sum must
	/// exceed 0.5.
	/// </summary>
	bool IsMoving()  {
		return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5f;
	}

	bool HasJumpReachedApex() {
		return jumpingReachedApex;
	}

	/// <summary>
	/// Stays true for groundedTimeout (0.25 s) after the last grounded frame.
	/// </summary>
	bool IsGroundedWithTimeout() {
		return lastGroundedTime + groundedTimeout > Time.time;
	}

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor.
	/// </summary>
	void Reset() {
		gameObject.tag = "Player";
	}

	/// <summary>
	/// A negative trail time marks the trail as off. This flips it back to positive.
	/// </summary>
	void EnableTrail(TrailRenderer trail) {
		if (trail.time < 0.0f) {
			trail.time  = -trail.time;
		}
	}

	/// <summary>
	/// Waits the trail's own time so it can fade, then negates it. An already negative time means
	/// another call has already disabled it.
	/// </summary>
	IEnumerator DisableTrail(TrailRenderer trail) {
		if (trail.time < 0.0f) { // already disabled on another coroutine that is running
			yield break;
		} else {
			yield return new WaitForSeconds(trail.time);
			trail.time  = -trail.time;
		}
	}

	/// <summary>
	/// Keeps the weapon trail and the MeleeAttack animation flag in step with the swing.
	/// </summary>
	void SetMeleeAttack(bool meleeAttacking) {
		if (trailRenderer) {
			if (meleeAttacking) {
				EnableTrail(trailRenderer);
				trailRenderer.enabled = true;
			} else {
				StartCoroutine(DisableTrail(trailRenderer));
				trailRenderer.enabled = false;
			}
		}
		
		if (anim) {
			anim.SetBool ("MeleeAttack", meleeAttacking);
		}
	}

	/// <summary>
	/// Ignored while busy. Otherwise it starts the swing and the countdown to
	/// DoAttackHitCalculation.
	/// </summary>
	public void StartMeleeAttack()
	{
		if ((attacking) || (castingSpell)) return; // already attacing or casting a spell ( ignore it ) 
		SetMeleeAttack(true);
		attackHitTime = attackHitResetTime;
		attacking = true;
   }
	
	/// <summary>
	/// Needs a targetTransform with CombatStats. Unlike WalkTowardsandStartMeleeAttack, it uses
	/// plain centre distance and leaves enemyDist and MoveTowardsEnemy unchanged.
	/// </summary>
	public void MoveToInterceptEnemy() {
		CombatStats myTargetStats = targetTransform.GetComponent<CombatStats>();
		if (!myTargetStats.isAlive()) {
			Tanking = false;
			SettargetTransform(null);
			SetFacingEnemy(false);
			return;
		}
		
		SetFacingEnemy(true);
		Vector3 dir = targetTransform.position - transform.position;
		dir.y = 0f;
		float mag = dir.magnitude;
		
		if (mag < CombatStats.MELEERANGE) {
			StartMeleeAttack();
			vert_speed = 0f;
		}
		
		enemyDirection = dir.normalized;
	}
	
	/// <summary>
	/// Needs a targetTransform with CombatStats. A dead target clears tanking, target and facing.
	/// Otherwise it measures the gap, swings when in range and decides whether to keep approaching.
	/// </summary>
	public void WalkTowardsandStartMeleeAttack() {
		CombatStats myTargetStats = targetTransform.GetComponent<CombatStats>();
		if (!myTargetStats.isAlive()) {
			Tanking = false;
			SettargetTransform(null);
			SetFacingEnemy(false);
			return;
		}
		SetFacingEnemy(true);
        Vector3 dir = targetTransform.position - transform.position;
		dir.y = 0f;
		
        enemyDist = dir.magnitude;
		CharacterController targetController = targetTransform.gameObject.GetComponent<CharacterController>();
		if (targetController) {
			float cRadius = targetController.radius * targetTransform.localScale.x;
			// The gap is centre distance minus the target's scaled controller radius, with an
			// extra 1.5 for radii over 2. Radius 1.5 at scale 2 gives 3, then 4.5, so a distance
			// of 6 leaves enemyDist 1.5.
			if (cRadius > 2f) cRadius += 1.5f;
			enemyDist = dir.magnitude - cRadius;
		}
		
		if (enemyDist < CombatStats.MELEERANGE) {
			StartMeleeAttack();
			vert_speed = 0f;
		}
		// The automatic approach needs no user input and requires that this unit is not carrying
		// the leader.
		if ((!userInput) && (Rider != partyScript.thePlayer)) {
			enemyDirection = dir.normalized;
			MoveTowardsEnemy = true;
		} else {
			MoveTowardsEnemy = false;
		}
	}
	
	/// <summary>
	/// Deals this unit's totalPhysicalDamage as physical damage. If either side lacks CombatStats
	/// it only logs.
	/// </summary>
	void GiveDamageTo(Transform Enemy) {
		CombatStats enemyStats = Enemy.gameObject.GetComponent<CombatStats>();
        if ((myStats) && (enemyStats)) {
			enemyStats.ChangeHealth(-1f * myStats.totalPhysicalDamage, DAMAGETYPE.PHYSICAL);
		} else {
			if (!myStats) {
				Debug.Log("Missing myStats combatstats" + gameObject.name);
			}
			else if (!enemyStats) {
				Debug.Log("Missing combatstats" + Enemy.gameObject.name);
			}
		}
	}
	
	void MakeHitEffect(Vector3 v) {
		if (hitEffect) {
			Instantiate(hitEffect, v, transform.rotation);
		} else {
			Debug.Log("Missing hitEffect" + gameObject.name);
		}

	}
	
	/// <summary>
	/// Ends every swing. A target in melee range takes the hit and gets a hit effect 1.3 units
	/// above its origin. Otherwise a ray looks for any other "teamfightall" enemy in front.
	/// </summary>
	public void DoAttackHitCalculation() {
		
		if ((targetTransform) && (enemyDist < CombatStats.MELEERANGE)) {
			Vector3 hitEffectPos = targetTransform.position;
			hitEffectPos.y += 1.3f;
			MakeHitEffect(hitEffectPos);
			
			GiveDamageTo(targetTransform);
			attacking = false;
			SetMeleeAttack(false);
		} else {
			// The ray starts one unit up and one unit along the move direction. Facing (0, 0, 1)
			// puts the origin at position plus (0, 1, 1).
			Vector3 zVector = new Vector3(0, 1, 0) + GetDirection().normalized;
			// Did we hit anything?
			Ray ray = new Ray(transform.position + zVector, transform.forward);
			RaycastHit hit;
			
			// Reaches 1.8 units and tests only layer 10.
			bool hitValue = Physics.Raycast(ray, out hit, 1.8f, 1<<10); // only raycasts onto layer 10 which is enemy
			if ((hitValue) && (hit.transform.tag == "teamfightall") && (targetTransform != hit.transform)) {
				Vector3 hitEffectPos = hit.point;
				hitEffectPos.y -= 1.3f;
				MakeHitEffect(hitEffectPos);
				
				GiveDamageTo(hit.collider.gameObject.transform);
			}
			
			// Draws the probe in the editor for 5 seconds.
			Debug.DrawLine(ray.origin, ray.origin + 2 * transform.forward, Color.green, 5);
			
			attacking = false;
			SetMeleeAttack(false);
		}

	}

	/// <summary>
	/// Runs once. It starts the death animation and the 10 second timer, and the leader dismounts.
	/// </summary>
	public void StartDying() {
		if (!Dying) {
			anim.SetBool("Dead", true);
			Dying = true;
			dyingTime = 10.0f;
			
			if (gameObject == partyScript.thePlayer) {
				UnMount();
			}
		}
	}
	
	public bool isAlive() {
		if ((Dying) || (Dead)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Lets the next action start 0.44 seconds after the spell resolves.
	/// </summary>
	IEnumerator DelayResetSpell() {
		yield return new WaitForSeconds(0.44f);
		castingSpell = false;
	}
	
	/// <summary>
	/// Only non-leaders forward the combat state to their animator.
	/// </summary>
	public void SetInCombat(bool mode) {
		InCombat = mode;
		if (gameObject != partyScript.thePlayer) {
			anim.SetBool ("InCombat", mode);
		}
	}
	
	public bool GetInCombat() {
		return InCombat;
	}
	
	/// <summary>
	/// Turns toward the target half a second into a cast unless the player is steering.
	/// </summary>
	IEnumerator FaceEnemyBeforeSpellCast() {
		yield return new WaitForSeconds(0.5f);
		if (!userInput) {
			SetFacingEnemy(true);
		}
	}
	
	/// <summary>
	/// Three pulses 0.5 seconds apart at a fixed point. The middle pulse has no particle effect, so
	/// the total is three times Damage.
	/// </summary>
	IEnumerator BreathDamage(float Damage, Vector3 pos, float range) {
		yield return new WaitForSeconds(0.5f);
		enemyParty.AOEDamage(Damage, pos, range, BreathParticleEffect);
		yield return new WaitForSeconds(0.5f);
		enemyParty.AOEDamage(Damage, pos, range, null);
		yield return new WaitForSeconds(0.5f);
		enemyParty.AOEDamage(Damage, pos, range, BreathParticleEffect);
	}

	/// <summary>
	/// After SPELLCASTDELAY it schedules the castingSpell reset and picks a spawn point. It then
	/// resolves the action: summon or stack, heal a summon, or for DAMAGE, BUFF and DISABLE, act on
	/// targetTransform.
	/// </summary>
	IEnumerator DelayCastSpell(ACTIONS st) {
		yield return new WaitForSeconds( CombatStats.SPELLCASTDELAY);
		StartCoroutine(DelayResetSpell());
		anim.SetBool ("castSpell", false);
		// The DAMAGE branch replaces this with the projectile's own speed. DISABLE never takes
		// that branch, so it always uses 5.
		float speed = 5.0f;
		
		Vector3 position;
        if (ProjectilePoint) {
			position = ProjectilePoint.position;
		} else {
            position = transform.position + transform.TransformDirection(Vector3.forward);
			position.y += 1.5f;
		}

        // Does this unit has anything to summon ?
		GameObject SummonCandidate = null;
        GameObject StackToSummonOn = null;
		// If no summon is affordable or allowed, the action falls back to healing the first
		// injured summon, or to NONE.
		if (st == ACTIONS.SUMMON) {
			// Pick a summon that doesn't make it go over the max number of SummonedCreatures
			SummonCandidate = RandomSummon(ref StackToSummonOn);
			
			// No summons available <-- either they are all on the map, or we couldn't afford the summoned creature with our current units
			if (SummonCandidate == null) {
				st = ACTIONS.NONE;
				Transform HealTarget = FindSummonToHeal();
				if (HealTarget) {
					targetTransform = HealTarget;
					st = ACTIONS.SUMMONHEAL;
					LastRequestedAction = ACTIONS.SUMMONHEAL;
				} else {
					targetTransform = null;
					st = ACTIONS.NONE;
					LastRequestedAction = ACTIONS.NONE;
				}
			}
		}
		
		// A summon whose type is already out adds to that stack instead of spawning a new
		// creature.
		if (st == ACTIONS.SUMMON) {
			if (StackToSummonOn == null) {
				SummonCreature(SummonCandidate, position);
			} else {
				CombatStats summonedStats = StackToSummonOn.GetComponent<CombatStats>();
				summonedStats.SummonAddToStack(myStats.totalMagicDamage);
			}
		} else if (st == ACTIONS.SUMMONHEAL) {
			CombatStats friendlyStats = targetTransform.gameObject.GetComponent<CombatStats>();
			friendlyStats.ChangeHealth(myStats.totalMagicDamage, DAMAGETYPE.MAGIC);
		} else {
			if ((st == ACTIONS.DAMAGE) && (targetTransform)) {
                // Targets tagged "Party" are only logged, never fired at.
                if (targetTransform.tag != "Party") {
					bool useProjectile = true;
					if (BreathPrefab) {
						Vector3 v = targetTransform.position - transform.position;
						v.y = 0f;
						float dist = v.magnitude;
						// Within 10 flat units the breath fires. Each pulse deals units ×
						// magicDamgePerUnit in a radius of 7, centred 4 units ahead, so 20 units
						// at 2 per unit gives 40 per pulse and 120 in total.
						if (dist < 10f) {
							GameObject Breath = Instantiate( BreathPrefab, BreathParent ? BreathParent.position : position, Quaternion.identity ) as GameObject;
							useProjectile = false;
							MasterAudio.PlaySound("BreathAttack");							
							if (BreathParent) {
								Breath.transform.parent = BreathParent;
								Breath.transform.rotation = BreathParent.rotation;
							}
							// damage 
							float Damage = myStats.units * myStats.magicDamgePerUnit;
							Vector3 pos = position + transform.TransformDirection(Vector3.forward * 4f);
							StartCoroutine( BreathDamage(-1.0f * Damage, pos, 7f));
						}
					}
					
					if (useProjectile) {
						// A homing projectile carries one DAMAGE effect worth units ×
						// magicDamgePerUnit. With zero units it falls back to 0.65 ×
						// magicDamgePerUnit.
						if (projectile) { // note: projectile is the cloned projectile attached to the game object in question
							Rigidbody clone = Instantiate(projectile, position, transform.rotation) as Rigidbody;
							ProjectileCollision pc = clone.gameObject.GetComponent<ProjectileCollision>();
								
							pc.EnemyTarget = targetTransform; // fire projectile towards target
							pc.heatSeeking = true;
							speed = pc.speed;
						
							EffectBase effbase = new EffectBase();
							
							effbase.effectType = EFFECTS.DAMAGE;
							effbase.Damage = myStats.units * myStats.magicDamgePerUnit;
							if (myStats.units == 0) effbase.Damage = 0.65f * myStats.magicDamgePerUnit;
							pc.EffectList.Add(effbase);
								
							// If the height difference exceeds 1.5, the local launch vector tilts
							// by ±0.3 of speed toward the target.
							Vector3 projectileDir = Vector3.forward;
							float yoffset = targetTransform.position.y - transform.position.y;
							if (Mathf.Abs(yoffset) > 1.5f) {
								if (targetTransform.position.y < transform.position.y) {
									projectileDir.y = -0.3f;
								} else {
									projectileDir.y = 0.3f;
								}
							}
							
							clone.velocity = transform.TransformDirection( projectileDir * speed);
							// The projectile is removed after 3 seconds if nothing destroys it
							// sooner.
							Destroy(clone.gameObject, 3.0f);
						} else {
							Debug.Log(" NO projectile on " + gameObject.name);
						}
					}
				} else {
					Debug.Log("Attempting to projectile friend");
				}
			}
				// Each buff prefab spawns as a child of the target. Shield adds magicDamgePerUnit
				// × units, heal adds totalMagicDamage, and armour adds 0.25 to both defences only
				// when none is active.
				if ((st == ACTIONS.BUFF) && (targetTransform)) {
					if (targetTransform.tag == "Party") {
						if (myStats.BuffPowers.Length > 0) {
					        foreach (var go in myStats.BuffPowers)
					        {
						        var instantiated = (GameObject)Instantiate( go, targetTransform.position, targetTransform.rotation );
						        instantiated.transform.parent = targetTransform;
						        
						        CombatStats friendlyStats = targetTransform.gameObject.GetComponent<CombatStats>();
						        Buff aBuff = go.GetComponent<Buff>();
						        if (!aBuff) {
									Debug.Log("buff missing om " + go.name);
								}
								
								switch(aBuff.effectType) {
									case EFFECTS.SHIELD:
										friendlyStats.ChangeShield(myStats.magicDamgePerUnit * myStats.units);
									break;
									case EFFECTS.HEAL:
										friendlyStats.ChangeHealth(myStats.totalMagicDamage, DAMAGETYPE.MAGIC);
									break;
									case EFFECTS.ARMOUR:
				                        EffectBase eff = null;
										if (friendlyStats.tpc) {
											eff = friendlyStats.tpc.HasEffect(EFFECTS.ARMOUR);
										} else if (friendlyStats.ai) {
											eff = friendlyStats.ai.HasEffect(EFFECTS.ARMOUR);
										}
										if (eff != null) {
											eff.Duration = eff.initialDuration; // renew the effect
										} else {
											eff = new EffectBase();
											// A new armour effect lasts 10 seconds. Each renewal
											// resets it to initialDuration, 30 seconds.
											eff.Duration = 10.0f;
											eff.initialDuration = 30f;
											eff.effectType = EFFECTS.ARMOUR;
											friendlyStats.currentMagicDefence += 0.25f; // reduce damage by 25% if it isn't active
											friendlyStats.currentPhysicalDefence += 0.25f;
											if (friendlyStats.tpc) {
												friendlyStats.tpc.AddToEffectList(eff);
											} else if (friendlyStats.ai) {
												friendlyStats.ai.AddToEffectList(eff);
											}

										}
									break;
								}
					        }
					    }
					} else {
						Debug.Log("Attempting to buff enemy");
					}
				}
							
			// The projectile prefab lists which effects it carries, and each gets a concrete entry
			// sized from this caster.
			if ((st == ACTIONS.DISABLE) && (targetTransform)) {
				if (targetTransform.tag != "Party") {

					if (disableprojectile) { // note: projectile is the cloned projectile attached to the game object in question
						Rigidbody clone = Instantiate(disableprojectile, position, transform.rotation) as Rigidbody;
						ProjectileCollision pc = clone.gameObject.GetComponent<ProjectileCollision>();
						pc.EnemyTarget = targetTransform; // fire projectile towards target
						pc.heatSeeking = true;
						
						foreach (var eff in pc.effects) {
							switch(eff) {
							case EFFECTS.SLOW :
								EffectSlow effslow = new EffectSlow();
											
								// A slow deals 75% of the damage value: 20 units at 2 per unit
								// gives 30, against 40 for a DAMAGE entry.
								effslow.Damage = myStats.units * myStats.magicDamgePerUnit * 0.75f;
								if (myStats.units == 0) effslow.Damage = 0.65f  * myStats.magicDamgePerUnit * 0.75f;
								effslow.effectType = EFFECTS.SLOW;
								pc.EffectList.Add(effslow);
								break;
							case EFFECTS.DAMAGE :
									EffectBase effb = new EffectBase();
									
									effb.effectType = EFFECTS.DAMAGE;
									effb.Damage = myStats.units * myStats.magicDamgePerUnit;
									if (myStats.units == 0) effb.Damage = 0.65f * myStats.magicDamgePerUnit;
									pc.EffectList.Add(effb);
								break;
							default:
								Debug.Log("Unknow Effect!");
								break;
							}
						}
						clone.velocity = transform.TransformDirection(Vector3.forward * speed);
						Destroy(clone.gameObject, 3.0f);
					} else {
						Debug.Log(" NO disableprojectile on " + gameObject.name);
					}
					
				} else {
					Debug.Log("Attempting to disable friend");
				}
			} 
		}
   	}
	 
	
	public ACTIONS GetLastRequestedAction() {
		return LastRequestedAction;
	}
	

	/// <summary>
	/// With a ranged prefab, it casts beyond melee range. Inside melee range a non-tanking unit
	/// closes in only without input and with both speeds within ±0.01. Without one, a non-tanking
	/// follower without input always closes in.
	/// </summary>
	void DoAction(Rigidbody proj, float dist) {
		if (proj) {
			if (dist > CombatStats.MELEERANGE) {
				SetFacingEnemy(true);
				CastSpell(LastRequestedAction);
			} else if (!Tanking) {
				if ((!userInput) && ((vert_speed < 0.01f) && (vert_speed > -0.01f)) && 
                (horiz_speed < 0.01f) && (horiz_speed > -0.01f)) {
					SetFacingEnemy(true);
					WalkTowardsandStartMeleeAttack();
				}
			}
		} else {
			// Start attack!
			if ((stayNear) && (!Tanking) && (!userInput)) {
				SetFacingEnemy(true);
				WalkTowardsandStartMeleeAttack();	
			}
		}
	}

	/// <summary>
	/// Each buff power checks whether the target needs it. It casts if so, or drops the request and
	/// the target if not. CastSpell's busy gate stops more than one cast starting in the same
	/// frame.
	/// </summary>
	public void DoBuff(CombatStats targetStats) {
		SetFacingEnemy(false);
		if (myStats.BuffPowers.Length > 0) {
			foreach (var go in myStats.BuffPowers)
	        {
				Buff aBuff = go.GetComponent<Buff>();
				if (!aBuff) {
					Debug.Log("buff gameobject missing om " + go.name);
				}
				
				switch(aBuff.effectType) {
					case EFFECTS.SHIELD:
						if (!targetStats.isShieldAtMax()) {
							CastSpell(LastRequestedAction);
						} else {
							SettargetTransform(null);
							LastRequestedAction = ACTIONS.NONE;
							SetFacingEnemy(false);
						}
					break;	
					case EFFECTS.HEAL:
						if (!targetStats.isAtMaxHealth()) {
							CastSpell(LastRequestedAction);
						} else {
							SettargetTransform(null);
							LastRequestedAction = ACTIONS.NONE;
							SetFacingEnemy(false);
						}
					break;
					case EFFECTS.ARMOUR:
						EffectBase eff = null;
						if (targetStats.tpc) {
							eff = targetStats.tpc.HasEffect(EFFECTS.ARMOUR);
						} else if (targetStats.ai) {
							eff = targetStats.ai.HasEffect(EFFECTS.ARMOUR);
						}
						if (eff != null) {
							eff.Duration = eff.initialDuration; // renew the effect
							SettargetTransform(null); 			// don't cast the spell again
							LastRequestedAction = ACTIONS.NONE;
							SetFacingEnemy(false);
						} else {
							CastSpell(LastRequestedAction);
						}
					break;
				}
	        }
	    }
	}
	
	public void DoSummon() {
		CastSpell(ACTIONS.SUMMON);
	}
	
	/// <summary>
	/// Immediate attack. DISABLE uses the disable projectile, or falls back to DAMAGE when ranged
	/// and out of melee range. DAMAGE casts only beyond melee range. BUFF casts if powers exist and
	/// never melees. Every other case starts a melee swing.
	/// </summary>
	public void FaceAndStartAttack(Transform enemyTransform, ACTIONS st) {
		
		SetFacingEnemy(true);
		
		SettargetTransform(enemyTransform);
		
		Vector3 dir = enemyTransform.position - transform.position;
		dir.y = 0f;
		enemyDirection = dir.normalized;
	
		bool useSpell = false;
		if (st == ACTIONS.DISABLE) {
			if (disableprojectile) {		
				CastSpell(st);
				useSpell = true;
				LastRequestedAction = st;
			} else if ((projectile) && (dir.magnitude > CombatStats.MELEERANGE)) {
				// Do damage instead
				CastSpell(ACTIONS.DAMAGE);
				useSpell = true;
				LastRequestedAction = ACTIONS.DAMAGE;
			} else {
				// Run towards target and attack
			}
		} else if (st == ACTIONS.DAMAGE) {
			if ((projectile) && (dir.magnitude > CombatStats.MELEERANGE)) {		
				CastSpell(st);
				useSpell = true;
				LastRequestedAction = st;
			} else {
				// Run towards target and attack
			}
		} else if (st == ACTIONS.BUFF) {
			if (myStats.BuffPowers.Length > 0) {
				CastSpell(st);
				useSpell = true;
				LastRequestedAction = st;
			}
			SetFacingEnemy(false);
			return;
		}
		
		if ((!useSpell) && (st != ACTIONS.BUFF)) {
			StartMeleeAttack();
		}
	}
	
	/// <summary>
	/// A user request first sets the target and action, and BUFF requests are dropped for units
	/// without buff powers. Then, unless busy or idle, it re-runs the queued action against the
	/// target.
	/// </summary>
	public void DoNextAction(bool userRequestedAction, Transform newTargetTransform, ACTIONS st) {
		if (userRequestedAction) {
			if ((st == ACTIONS.BUFF) && (myStats.BuffPowers.Length == 0)) {
				return;
			}
			
			SetFacingEnemy(true);
			if (newTargetTransform) {
				SettargetTransform(newTargetTransform);
			} 
			LastRequestedAction = st;
		}
		
		if ((attacking) || (castingSpell) || (LastRequestedAction == ACTIONS.NONE)) 
		{
			return;
		}

		// Do we have anything to summon left
		if ((LastRequestedAction == ACTIONS.SUMMON) || (LastRequestedAction == ACTIONS.SUMMONHEAL)) {
			// Summon requests cast again each time the unit is free, until DelayCastSpell resets
			// LastRequestedAction.
			DoSummon();
		}
		
		if (targetTransform) {
			CombatStats targetStats = targetTransform.gameObject.GetComponent<CombatStats>();
			if (targetStats.isAlive()) {
				
				Vector3 dir = targetTransform.position - transform.position;
				dir.y = 0f;
				float mag = dir.magnitude;
				// drop targets that are too far away
				if ((mag < 65f)) {
					
					// Targets are kept only within 65 flat units. A farther target is dropped and
					// tanking ends.
					switch (LastRequestedAction) {
						case ACTIONS.DAMAGE: 
							DoAction(projectile, mag);
						break;
						case ACTIONS.DISABLE:
							DoAction(disableprojectile, mag);
						break;
						case ACTIONS.BUFF:
							DoBuff(targetStats);
						break;
					}
					
				} else {
					targetTransform = null;
					Tanking = false;
				}
				
			} else { // If the enemy is dead find a new competitor 
				// A dead target is replaced by the nearest enemy. If none remain, the request and
				// facing are cleared.
				GameObject nearestEnemy = enemyParty.FindNearestEnemy(transform.position);
				if (nearestEnemy) {
						SettargetTransform(nearestEnemy.transform);
				} else {
					Tanking = false;
					SettargetTransform(null);
					LastRequestedAction = ACTIONS.NONE;
					SetFacingEnemy(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored while busy. Otherwise it raises castSpell and schedules both the mid-cast facing and
	/// the delayed effect.
	/// </summary>
	public void CastSpell(ACTIONS st) {
		if ((attacking) || (castingSpell)) return; // already attacing or casting a spell ( ignore it ) 
		castingSpell = true;
		
		anim.SetBool ("castSpell", true);
		StartCoroutine(FaceEnemyBeforeSpellCast());
		StartCoroutine(DelayCastSpell(st));
		
	}

	public void SettargetTransform(Transform target) {
		targetTransform = target;
	}

	/// <summary>
	/// Facing refills FacingTime from Party.PARTYFACINGTIME, and clearing sets it to 0. With a
	/// target, enemyDirection is re-aimed at it.
	/// </summary>
	public void SetFacingEnemy(bool facing) {
		if (facing) {
			FacingTime = Party.PARTYFACINGTIME;
		} else {
			FacingTime = 0.0f;
		}
		
		FacingEnemy = facing;
		if (targetTransform) {
			Vector3 dir = targetTransform.position - transform.position;
			dir.y = 0f;
			enemyDirection = dir.normalized;		
		}
	}
	
	/// <summary>
	/// Tests one random entry with no retry. Random.Range's upper bound is exclusive for ints, so
	/// any index is valid.
	/// </summary>
	public GameObject RandomSummon(ref GameObject StackToSummonOn) {
		if (myStats.Summon.Length > 0) {
			int idx = Random.Range(0, myStats.Summon.Length);
			GameObject randSummon = myStats.Summon[idx];
			GameObject Candidate = CanISummon(randSummon, ref StackToSummonOn);
			if (Candidate) {
				return Candidate;
			} else {
				return null;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Leadership is checked first. A creature of the same name already out is returned as the
	/// stack to grow. Otherwise a new one is allowed only below MaxNoOfSummonedArmies.
	/// </summary>
	public GameObject CanISummon(GameObject GO, ref GameObject StackToSummonOn) {
		StackToSummonOn = null;
		if ( HasEnoughLeadershipToSummon(GO) ) {
			foreach (GameObject summoned in SummonedCreatures) {
				if (summoned.name == GO.name) {
					StackToSummonOn = summoned;
					return GO;
				}
			}
						
			if (SummonedCreatures.Count < myStats.MaxNoOfSummonedArmies) {
				return GO;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first entry in list order that CanISummon accepts.
	/// </summary>
	public GameObject FindSomethingToSummon(ref GameObject StackToSummonOn) {
		StackToSummonOn = null;
		if (myStats.Summon.Length > 0) {
			foreach(GameObject GO in myStats.Summon) {
				GameObject Candidate = CanISummon(GO, ref StackToSummonOn);
				if (Candidate) {
					return Candidate;
				}
			}
		}
		return null;
	}
	
	public void RemoveSummonedArmy(GameObject DeadSummoned) {
		SummonedCreatures.Remove(DeadSummoned);
		RecalulateCurrentLeadershipSummoned();
	}
	
	/// <summary>
	/// Rebuilds the leadership in use by summing TotalLeadership over all live summons.
	/// </summary>
	public void RecalulateCurrentLeadershipSummoned() {
		float NewLeadershipUse = 0f;
		foreach (GameObject GO in SummonedCreatures) {
					
			CombatStats otherStats = GO.GetComponent<CombatStats>();
			NewLeadershipUse += otherStats.TotalLeadership;
		}
		myStats.CurrentLeadershipSummoned = NewLeadershipUse;
	}
	
	public bool HasEnoughLeadershipToSummon(GameObject GO) {
		CombatStats summonCreatureStats = GO.GetComponent<CombatStats>();
		float currentLeadership = summonCreatureStats.TotalLeadership + myStats.CurrentLeadershipSummoned;
		// The limit is inclusive: 5 needed plus 10 in use is allowed against a maximum of 15,
		// while 16 is refused.
		if (currentLeadership > myStats.TotalSummoningLeadership) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Spawns at the cast point, then moves the creature 2.5 units to the summoner's right. It
	/// registers the summon, updates leadership and hands over the combat state.
	/// </summary>
	public void SummonCreature(GameObject GO, Vector3 position) {
		GameObject newSummon = Instantiate( GO, position, transform.rotation ) as GameObject;
		position = transform.position + transform.TransformDirection(Vector3.right * 2.5f);
		newSummon.transform.position = position;
		SummonedCreatures.Add(newSummon);
		// The name must equal the prefab's name so CanISummon can stack by type.
		newSummon.name = newSummon.name.Replace("(Clone)", ""); // remove '(Clone)' from clone so we can work out what type of monster something is.
		
		CombatStats summonedStats = newSummon.GetComponent<CombatStats>();
		summonedStats.InitialiseSummon(myStats.totalMagicDamage);
		ThirdPersonControllercs tpc = newSummon.GetComponent<ThirdPersonControllercs>();
		tpc.PlaySummonRitual(gameObject);
		RecalulateCurrentLeadershipSummoned();
		tpc.InCombat = InCombat;
	}
	
	/// <summary>
	/// Runs on the new creature. It is disabled for InitialSummonTime, linked to its summoner and
	/// added to the party.
	/// </summary>
	public void PlaySummonRitual(GameObject Summoner) {
		BeingSummoned = true;
		CurrentSummonTime = InitialSummonTime;
		CombatStats summonedStats = gameObject.GetComponent<CombatStats>();
		summonedStats.Summoner = Summoner;
		
		
		partyScript.AddToParty(gameObject);
	
		anim.SetBool("Summoning", true);
	}
	
	/// <summary>
	/// Returns the first summon, in list order, below its maximum health.
	/// </summary>
	public Transform FindSummonToHeal() {
		foreach (GameObject summoned in SummonedCreatures) {
			CombatStats stats = summoned.GetComponent<CombatStats>();
			if ( stats.Health < stats.MaxHealth ) {
				return summoned.transform;
			}
		}
		return null;
	}

	public bool isDisabled() {
		if ((Dying) || (Dead) || (BeingSummoned)) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// TAUNT affects enemies within 5 units. MOUNT toggles the leader onto this unit: if the leader
	/// already rides it, the leader only dismounts, and otherwise the leader leaves any current
	/// steed first.
	/// </summary>
	public void CastSpecial() {
		switch (special) {
		case SPECIALS.NONE:
			return;
		case SPECIALS.TAUNT:
			enemyParty.AOETaunt(this.transform, transform.position, 5f);
			MasterAudio.PlaySound("Taunt");
			break;
		case SPECIALS.MOUNT:
			ThirdPersonControllercs Player1tpc = partyScript.thePlayer.GetComponent<ThirdPersonControllercs>();
			bool CharacterMounted = false;
			if (Player1tpc.Steed == this.gameObject) {
				CharacterMounted = true;
			}
			Player1tpc.UnMount();
			if (!CharacterMounted) {
				Player1tpc.MountUnit(this.gameObject);
			}
			MasterAudio.PlaySound("MountWHOOSH");
			break;
		}
	}

	public IEnumerator PositionCharacter(string StartPosStr) {
		// Waits two end-of-frame yields before searching the scene for the start position.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		GameObject StartPos = GameObject.Find(StartPosStr);
		if (StartPos) {
			Transform trans = transform;
			// A mounted character moves its steed, carrying the rider along as a child.
			if (mounted && Steed) trans = Steed.transform;
			
			trans.position = StartPos.transform.position;
			trans.rotation = StartPos.transform.rotation;
		} else {
			Debug.Log("Cannot find StartPosition. Make sure you addit into the level!");
		}
		
		GameObject Tooltip = GameObject.Find("Tooltip");
		if (Tooltip) {
			UITooltip toolTip = Tooltip.GetComponent<UITooltip>();
			toolTip.SetmInstance();
		} else {
			Debug.Log("Can't find tooltip");
		}
		
		// Also resets the enemy party and ends combat for the whole party.
		enemyParty.ResetEnemyPaty();
		
		
		partyScript.SetInCombat(false);
	}
	
	public void StartWaitForPositionCharacter(string StartPosStr) {
		StartCoroutine(PositionCharacter(StartPosStr));
	}
	
	public void TelePortToPlayer() {
		Vector3 vec = partyScript.thePlayer.transform.position;
		
		Vector3 teleportVec = transform.position;
		// Lands at a random x-z offset of up to 4 units around the leader, one unit above it.
		teleportVec.x = Random.Range(-4f, 4f) + vec.x;
		teleportVec.y = vec.y + 1;
		teleportVec.z = Random.Range(-4f, 4f) + vec.z;
		transform.position = teleportVec;
		
	}
	
	void OnControllerColliderHit (ControllerColliderHit hit) {
		if (hit.moveDirection.y > 0.01f) 
			return;
	}
}
