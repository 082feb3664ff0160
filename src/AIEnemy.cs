/*
 * Drives one enemy unit as a Unity component. It wakes when the player comes near, then chases or
 * patrols, melee-attacks, and casts projectile, breath, disable, buff or summon spells, moving
 * itself with a CharacterController. Update is throttled into logic steps of length dt. Each step
 * ticks effect timers, picks a heading and speed from the AI state and plan, applies gravity and
 * jumping, calls Move and turns to face the motion. Melee hits and spells are delayed:
 * StartMeleeAttack arms a countdown that Update resolves in DoAttackHitCalculation, and CastSpell
 * starts coroutines that fire after 0.4 seconds. Objects named Player1, Godject and PrefabHolder
 * must exist in the scene; their components are cached in Awake and Start and shared with Party,
 * EnemyParty and summoned AIEnemy instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Both components are only fetched by this code, never added: anim comes from GetComponent in
/// Awake, and the controller is fetched on every logic step for Move.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("TalviTor scripts/Ai controller")]
public class AIEnemy : MonoBehaviour
{

    //used to stop updating every frame
    float CurrentUpdateTime = 0.0f;
    /// <summary>
    /// Used as a minimum interval in seconds between logic steps, but Update only waits for it
    /// while the frame rate is below 30; at faster frame rates every frame runs a step.
    /// </summary>
    public float UpdateRatePerSecond = 0.1f;
    /// <summary>
    /// Time covered by the current logic step; every timer, speed lerp and integration in this
    /// class uses it instead of Time.deltaTime.
    /// </summary>
    float dt = 0.0f;

    const int MAX_OLD_POS = 10;
    /// <summary>
    /// Distance beyond which the unit is sent back to a spawner via Despawn, measured to the player
    /// in IsNearPlayer and to the target in the attack helpers.
    /// </summary>
    public float DESPAWN_DIST = 100.0f;

    /// <summary>
    /// While true, Update only counts CurrentSummonTime down and skips all movement and combat;
    /// PlaySummonRitual sets it on a newly summoned creature.
    /// </summary>
    bool BeingSummoned = false;
    float CurrentSummonTime = 5.0f;
    float InitialSummonTime = 5.0f;

    float position_timer = 0.5f;
    public float position_timer_reset = 0.5f;
    Vector3[] old_pos = new Vector3[MAX_OLD_POS];

	
	/// <summary>
	/// Below this distance the attack helpers call StartMeleeAttack, and DoAttackHitCalculation
	/// lands a hit without a raycast.
	/// </summary>
	public float MeleeRange = 2.75f;

    /// <summary>
    /// Delay from StartMeleeAttack to the hit check; with a dt of 0.1, the default 0.3 resolves on
    /// the third step.
    /// </summary>
    public float attackHitResetTime = 0.3f;
    float attackHitTime = 0.3f;
    public float animSpeed = 1.5f;
	float moveTimer = 1.0f;
	float MAXmoveTimer = 1.0f;

    public float walkMaxAnimationSpeed = 0.75f;
    public float trotMaxAnimationSpeed = 1.0f;
    public float runMaxAnimationSpeed = 1.0f;
    public float jumpAnimationSpeed = 1.0f;
    public float landAnimationSpeed = 1.0f;
    /// <summary>
    /// Written by isArmyMoving (displacement per step), DoAttackHitCalculation and CalcUpForce
    /// (distance to the target), so its meaning depends on which of them ran last.
    /// </summary>
    [HideInInspector]
    public float targetDist = 100.0f;

    /// <summary>
    /// Active timed effects; ApplyEffects counts each one down by dt and removes it once its
    /// Duration drops below zero.
    /// </summary>
    public List<EffectBase> EffectList = new List<EffectBase>();
    /// <summary>
    /// Seconds left before a Dying unit is destroyed. WalkTowardsandStartMeleeAttack also reads it:
    /// the unstick push is only given while it is above 5.
    /// </summary>
    float dyingTime = 10.0f;

    //FROM THE CHARACTER MOTOR
    public float walkSpeed = 2.0f;
    public float trotSpeed = 4.0f;
    public float runSpeed = 6.0f;
    public float inAirControlAcceleration = 3.0f;
    public float jumpHeight = 0.5f;
    public float gravity = 20.0f;
    /// <summary>
    /// Lerp factor per second for moveSpeed; with a dt of 0.1 the product is 1, so the speed
    /// reaches its target in one step.
    /// </summary>
    public float speedSmoothing = 10.0f;
    /// <summary>
    /// Degrees per second used by RotateTowards once moveSpeed reaches 90% of walkSpeed.
    /// </summary>
    public float rotateSpeed = 500.0f;
    public float trotAfterSeconds = 3.0f;

    /// <summary>
    /// Heading that Update multiplies by moveSpeed; the unit also faces along it while grounded.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    public bool canJump = true;
    private float jumpRepeatTime = 0.05f;
    private float jumpTimeout = 0.15f;
    private float groundedTimeout = 0.25f;

    private Vector3 enemyDirection = Vector3.zero;

    private float lastJumpButtonTime = -10.0f;
    private float lastJumpTime = -1.0f;

    /// <summary>
    /// Extra velocity built up by steering while airborne; cleared whenever the controller reports
    /// ground contact.
    /// </summary>
    private Vector3 inAirVelocity = Vector3.zero;
    public List<GameObject> SummonedCreatures = new List<GameObject>();
    public float PatrolRadius = 15.0f;
    /// <summary>
    /// Waypoints cycled by Patrol; with fewer than two, Patrol does nothing.
    /// </summary>
    public List<Vector3> MoveToPoints = new List<Vector3>();
    public float changeDirectionTimeMax = 4.0f;
    public float changeDirectionTime = 4.0f;
    /// <summary>
    /// Unnormalized heading used whenever the unit is not chasing; set by Patrol toward the current
    /// waypoint or by MoveToRandomPoint toward RandomPoint.
    /// </summary>
    Vector3 patrolDirection = new Vector3(0, 0, 0);

    /// <summary>
    /// MOVE_TO_TARGET chases the target and PATROL_MOVE heads for RandomPoint; as the first member,
    /// MOVE_TO_TARGET is the field's starting value.
    /// </summary>
    public enum AISTATE
    {
        MOVE_TO_TARGET,
        PATROL_MOVE
    };

    AISTATE AiState;
    /// <summary>
    /// Counts down in CheckAiPlan while in PATROL_MOVE; when it drops below zero the unit goes back
    /// to MOVE_TO_TARGET.
    /// </summary>
    float AiChangeTimer;
    Vector3 RandomPoint;

    /// <summary>
    /// STANDANDSHOOT zeroes the base forward speed. HITANDRUN uses HitAndRun and retreats to points
    /// away from the target. FLYANDSHOOT skips gravity and jumping and keeps the vertical part of
    /// its heading. NORMAL walks in and melees.
    /// </summary>
    public enum AIPLAN
    {
        NORMAL,
        STANDANDSHOOT,
        HITANDRUN,
        FLYANDSHOOT
    };

    public AIPLAN aiPlan;

    public TrailRenderer trailRenderer;
    public GameObject hitEffect;

    public Transform stayNear;
    /// <summary>
    /// When true, UpdateSmoothedMovementDirection steers along enemyDirection instead of the
    /// camera's forward.
    /// </summary>
    bool FacingEnemy = false;

    /// <summary>
    /// attacking spans the time from StartMeleeAttack to the hit check. castingSpell spans
    /// SetupSpellCast until DelayResetSpell clears it. Each one blocks the other unless
    /// canAttackAndCast is set.
    /// </summary>
    bool attacking = false;
    bool castingSpell = false;

    Animator anim;
    AnimatorStateInfo currentBaseState;

    Vector3 oldPosition = new Vector3(0.0f, 0.0f, 0.0f);
    private Animation _animation;
    public Transform targetTransform;
    /// <summary>
    /// Dying starts the 10-second removal countdown; Dead is set when that countdown ends and stops
    /// Update entirely.
    /// </summary>
    public bool Dying = false;
    bool Dead = false;

    enum CharacterState
    {
        Idle,
        Walking,
        Trotting,
        Running,
        Jumping,
    }

    private CharacterState _characterState;
    public SpawnEnemy spawnEnemy;

    float lockCameraTimer = 0.0f;
    float verticalSpeed = 0.0f;
    float moveSpeed = 0.0f;
    /// <summary>
    /// Result of the last CharacterController.Move. IsGrounded reads it, so grounding checks made
    /// before Move in a step reflect the previous step's move.
    /// </summary>
    CollisionFlags collisionFlags;
    bool jumping = false;
    bool jumpingReachedApex = false;
    bool movingBack = false;
    bool isMoving = false;
    float walkTimeStart = 0.0f;
    float lastJumpStartHeight = 0.0f;
    float lastGroundedTime = 0.0f;
    GameObject Player;
    bool AttackMode;
    CombatStats myStats;

    public Rigidbody projectile;
	public Rigidbody disableprojectile;
    public GameObject BreathPrefab;
    public Transform BreathParent;
	Party party;
    Rigidbody myRigidbody;
    /// <summary>
    /// Forward input used for isMoving and targetDirection; ApplyEffects rebuilds it each step, and
    /// the attack helpers may then override it.
    /// </summary>
    float vert_speed;
    /// <summary>
    /// Sideways input; in this class it is only ever assigned zero, in the FLYANDSHOOT branch.
    /// </summary>
    float horiz_speed;
    public EffectBase ShieldEffect = null;
    PrefabHolderScript prefabHolderScript;
    /// <summary>
    /// Seconds until the nearest party member is looked up again; reset to 1.2 after each lookup.
    /// </summary>
    float FindEnemyTime = 0.0f;
    EnemyParty enemyParty;
    /// <summary>
    /// Index into MoveToPoints of the waypoint currently being approached.
    /// </summary>
    int dirCount = 0;
    //position that projectiles come from
    public Transform ProjectilePoint = null;
    /// <summary>
    /// When non-empty, one projectile is fired per entry and the damage is split evenly among them.
    /// </summary>
    public List<Transform> LaunchPoints;//optional points to fire projectiles from
    /// <summary>
    /// Lets a spell start during a melee attack (without the cast animation), and lets the attack
    /// helpers go on to casting after calling StartMeleeAttack.
    /// </summary>
    public bool canAttackAndCast = false;
	//------------------------------------------------------------------------
	void Awake()
	{    
        // Caches components and scene objects before Start runs; GameObject.Find returns null when
        // no object has that name, so the later GetComponent calls need Player1 and Godject to
        // exist.
        moveDirection = transform.TransformDirection(Vector3.forward);
        anim = GetComponent<Animator>();
        moveSpeed = 0f;
        position_timer = position_timer_reset;

        Player = GameObject.Find("Player1");
        myStats = this.gameObject.GetComponent<CombatStats>();
        GameObject godject = GameObject.Find("Godject");
        party = godject.GetComponent<Party>();
        enemyParty = godject.GetComponent<EnemyParty>();
    }
    /// <summary>
    /// Scans from the end, so when there are duplicates the most recently added effect of that type
    /// is returned; returns null when none matches.
    /// </summary>
    public EffectBase HasEffect(EFFECTS eff)
    {
        for (int i = EffectList.Count - 1; i >= 0; i--)
        {
            if (EffectList[i].effectType == eff)
            {
                return EffectList[i];
            }
        }
        return null;
    }
	//------------------------------------------------------------------------
	void Start () 
    {
        ProjectilePoint = Helper.FindInChildren(this.gameObject, "ProjectilePoint");

        // PrefabHolder supplies the shield-break and generic-spawn prefabs used later by
        // ApplyEffects and Despawn.
        GameObject prefabholder = GameObject.Find("PrefabHolder");
        prefabHolderScript = prefabholder.GetComponent<PrefabHolderScript>();

        // A random limit between 3 and 7 seconds for how long Patrol keeps heading to one waypoint
        // before moving on to the next.
        changeDirectionTimeMax = Random.Range(3.0f, 7.0f);
        if (aiPlan == AIPLAN.FLYANDSHOOT)
        {
            // Flyers go into the flying animation at once; their vertical motion comes from the
            // steering direction, because ApplyGravity and ApplyJumping return early for them.
            anim.SetBool("Fly", true);
        }
        oldPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}

    /// <summary>
    /// dir points from the target toward this unit, so each horizontal axis is moved from centre by
    /// a random fraction of radius in the away direction. Example: target at (-10,0,0), unit at the
    /// origin, radius 15 gives dir (1,0,0), x in [0,15] and z = 0. Without a target, a random point
    /// in the square around centre is used. y is always 0.
    /// </summary>
    public Vector3 CreateNearbyPointAwayFromEnemy(Vector3 centre, float radius)
    {
        //work out direction player --> centre
        //then - somewhere between centre and away from player
        if (targetTransform)
        {
            Vector3 dir = transform.position - targetTransform.position;
            dir.Normalize();//the direction to the enemy
            return new Vector3(Random.Range(0.0f, 1.0f) * dir.x * radius + centre.x, 0, Random.Range(0.0f, 1.0f) * dir.z * radius + centre.z);
        }
        return new Vector3(Random.Range(centre.x - radius, centre.x + radius), 0, Random.Range(centre.z - radius, centre.z + radius));
    }

    /// <summary>
    /// Uniform point in the axis-aligned square of half-width radius around centre, at y = 0; the
    /// heading built from it is flattened later for non-flyers.
    /// </summary>
    public Vector3 CreateNearbyRandomPoint(Vector3 centre, float radius)
    {
        return new Vector3(Random.Range(centre.x - radius, centre.x + radius), 0, Random.Range(centre.z - radius, centre.z + radius));
    }
    /// <summary>
    /// Replaces the waypoints with six random points within PatrolRadius of the spawner; with no
    /// spawner the list is left empty, so Patrol stays idle.
    /// </summary>
    public void CreateRandomMoveToPoints()
    {
        MoveToPoints.Clear();
        if (spawnEnemy)
        {
            Vector3 spawnPos = spawnEnemy.transform.position;
            for (int i=0;i<6;i++)
            {
                Vector3 pos = CreateNearbyRandomPoint(spawnPos, PatrolRadius);
                MoveToPoints.Add(pos);
            }
        }
    }
    public void AddToEffectList(EffectBase effBase)
    {
        // Shields are also kept in ShieldEffect, and that slot is cleared when ApplyEffects
        // expires the shield.
        if (effBase.effectType == EFFECTS.SHIELD)
        {
            ShieldEffect = effBase;
        }
        EffectList.Add(effBase);
    }
    public void ApplyEffects()
    {
        // vert_speed is rebuilt from scratch each step before slows multiply it, so a slow stops
        // applying on the step after it expires. Example: a NORMAL unit that is not attacking,
        // under a slow with currentSlow 0.5, ends at 0.5.
        if (aiPlan == AIPLAN.STANDANDSHOOT)
        {
            vert_speed = 0.0f;
        }
        else
        {
            vert_speed = 1.0f;//reset after effect speed change
            if (attacking)
            {
                vert_speed = 0.05f;
            }
        }
        // Walks the list backwards so that RemoveAt does not skip the element after a removed one.
        for (int i = EffectList.Count-1; i >=0 ; i--)
        {
            switch (EffectList[i].effectType)
            {
                case EFFECTS.SLOW:
                    EffectSlow effslow = (EffectSlow)(EffectList[i]);
                    vert_speed *= effslow.currentSlow;
                    break;
            }
            // Durations tick down by the throttled dt, not by frame time.
            EffectList[i].Duration -= dt;
            if (EffectList[i].Duration < 0)
            {
                switch (EffectList[i].effectType)
                {
                    case EFFECTS.SHIELD:
                        ShieldEffect = null;
                        myStats.shield = 0.0f;
                        GameObject shieldBreak = (GameObject)Instantiate(prefabHolderScript.ShieldBreak, transform.position, transform.rotation);
                        shieldBreak.transform.parent = transform;
                        myStats.SetShieldBar(0.0f);
                        break;
                    // Undoes the +0.25 to both defences granted by the ARMOUR buff in
                    // DelayCastSpell.
                    case EFFECTS.ARMOUR:
                        myStats.currentMagicDefence -= 0.25f;
                        myStats.currentPhysicalDefence -= 0.25f;
                        GameObject armourBreak = (GameObject)Instantiate(prefabHolderScript.ShieldBreak, transform.position, transform.rotation);
                        armourBreak.transform.parent = transform;
                        break;
                    case EFFECTS.TAUNT:
                        Debug.Log("Taunt End " + gameObject.name);
                        break;
                }
                EffectList.RemoveAt(i);
            }
        }
    }
	//------------------------------------------------------------------------
	bool isArmyMoving()
	{
		// Reports false when the unit should be moving but covered under 0.007 units since the
		// last check; WalkTowardsandStartMeleeAttack treats that as stuck. oldPosition is not
		// updated on that path, so the next check measures from the same point.
		if (isMoving)
		{
            Vector3 pos = transform.position;
            Vector3 delta = pos - oldPosition;
            targetDist = delta.magnitude;
			if (targetDist < 0.007f)//too low and very slow down close to enemy
			{
				moveTimer = 0.0f;
				return false;
			}
			oldPosition = pos;
		}
		else
		{
			// When not moving, the reference is reset to the origin, so the first check after
			// movement starts compares against it.
			moveTimer = MAXmoveTimer;
			oldPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		return true;
	}
	//------------------------------------------------------------------------
	bool stayNearPlayer()
	{
		return true;
	}
		
	private void UpdateSmoothedMovementDirection() 
    {		
		// Turns the AI decision into moveDirection and moveSpeed. In attack mode, outside patrol,
		// it retargets, lets an attack helper set vert_speed and enemyDirection and start attacks
		// or spells, then steers along enemyDirection. Otherwise it steers along patrolDirection.
		Transform cameraTransform = Camera.main.transform;
		bool grounded = IsGrounded();
		Vector3 forward =Vector3.forward;
        if (AttackMode && AiState != AISTATE.PATROL_MOVE)
        {
			// Retargets to the nearest party member every 1.2 seconds, or when the target is gone;
			// SettargetTransform ignores this while a taunt is active.
			if (FindEnemyTime <=0 || targetTransform == null)
			{
				GameObject nearestPartyMember = party.FindNearestPartyMember(gameObject.transform.position);
				
				SettargetTransform(nearestPartyMember.transform, false);
				FindEnemyTime = 1.2f;
			}
			FindEnemyTime -= dt;
            if (aiPlan !=AIPLAN.HITANDRUN)
            {
                WalkTowardsandStartMeleeAttack(targetTransform.position);
            }
            else
            {
                HitAndRun(targetTransform.position);
            }
            // The helpers can call Despawn, which deactivates this object, so the method stops
            // before touching movement.
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            if (anim)
            {
                currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
            }
            if (FacingEnemy)
            {               
                forward = enemyDirection;
                // A near-zero forward speed is raised to 0.01. That is below the 0.1 isMoving
                // threshold but keeps targetDirection non-zero, so the unit still turns to face
                // the enemy.
                if (vert_speed <= 0.001f)
                {
                    vert_speed = 0.01f;
                }
            }
            else
            {
                forward = cameraTransform.TransformDirection(Vector3.forward);
            }
        }
        else//AiState is PATROLMOVE
        {
            forward = patrolDirection;
        }
		// Ground units steer in the horizontal plane; flyers keep the vertical part so they can
		// climb or dive toward the target.
		if (aiPlan != AIPLAN.FLYANDSHOOT)
		{
			forward.y = 0;
		}
		forward = forward.normalized;
		// Perpendicular in the horizontal plane: forward (0,0,1) gives right (1,0,0).
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		if (vert_speed < -0.2f)
		{
			movingBack = true;
		}
		else
		{
			movingBack = false;
		}

		bool wasMoving = isMoving;
		isMoving = Mathf.Abs(horiz_speed) > 0.1f || Mathf.Abs(vert_speed) > 0.1f;

		Vector3 targetDirection = horiz_speed * right + vert_speed * forward;

		if (grounded) 
        {
			lockCameraTimer += dt;
			if (isMoving != wasMoving)
				lockCameraTimer = 0.0f;
			
			// so AI walk in straight line towards enemy when attacking
			if (targetDirection != Vector3.zero)
            {
                // Below 90% of walkSpeed the heading snaps to the target direction. Above it, the
                // heading turns at rotateSpeed: 500 degrees per second with a dt of 0.1 allows 50
                // degrees per step.
                if (moveSpeed < walkSpeed * 0.9f && grounded)//NEVER RUN
				{
					moveDirection = targetDirection.normalized;
				}
				else
				{
					moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * dt, 1000);
					moveDirection = moveDirection.normalized;
				}
            }
            float curSmooth = speedSmoothing * dt;

            // Choose target speed
            //* We want to support analog input but make sure you cant walk faster diagonally than just forward or sideways
			float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
            if (!Dead)
            {
                _characterState = CharacterState.Idle;
            }
            // Pick speed modifier
            if (Time.time - trotAfterSeconds > walkTimeStart) 
            {
				targetSpeed *= trotSpeed;
                _characterState = CharacterState.Trotting;
			}
			else
            {
				targetSpeed *= walkSpeed;
                _characterState = CharacterState.Walking;
			}
			// Exponential approach: with speedSmoothing 10 and a dt of 0.02, moveSpeed closes 20%
			// of the gap per step.
			moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
            if (moveSpeed < walkSpeed * 0.3f)
            {
                walkTimeStart = Time.time;
            }
		} 
        else//NOT GROUNDED
        {
			// In air, we have less directional control
			if (jumping) 
            {
				lockCameraTimer = 0.0f;
			}
			
			if (isMoving)
            {
                // Steering in the air adds to inAirVelocity instead of turning moveDirection;
                // Update clears it on landing.
                inAirVelocity += targetDirection.normalized * dt * inAirControlAcceleration;				
			}
			
		}
        if (anim)
        {
            // Animator parameters: moveSpeed is the smoothed speed and Direction carries the
            // sideways input.
            anim.SetFloat("moveSpeed", moveSpeed);
            anim.SetFloat("Direction", horiz_speed);
        }
	}
	
	void ApplyJumping () 
    {
        // Flyers never jump. A jump needs jumpRepeatTime to have passed since lastJumpTime, ground
        // contact, and a request made within jumpTimeout of now.
        if (aiPlan == AIPLAN.FLYANDSHOOT)
        {
            return;
        }
		if (lastJumpTime + jumpRepeatTime > Time.time)
        {
			return;
		}
	
		if (IsGrounded()) 
        {
			// Jump
			// - With a timeout so the jump can be requested slightly before landing		
			if (canJump && Time.time < lastJumpButtonTime + jumpTimeout) 
            {
				verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
				// SendMessage also reaches this component's DidJump, which sets the jumping state;
				// DontRequireReceiver avoids an error when no component handles it.
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void ApplyGravity () 
    {
        // Flyers get no gravity, so verticalSpeed is left unchanged for them.
        if (aiPlan == AIPLAN.FLYANDSHOOT)
        {
            return;
        }
	
        // When we reach the apex of the jump we send out a message
        if (jumping && !jumpingReachedApex && verticalSpeed <= 0.0f) 
        {
			jumpingReachedApex = true;
            if (anim)
			{
                anim.SetBool("Jumping", false);
			}
            SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}		

		// Apply gravity
		if (IsGrounded ()) 
        {
			verticalSpeed = 0.0f;
		}
        else
        {
			verticalSpeed -= gravity * dt;
		}
    }
    /// <summary>
    /// From v squared = 2gh: jumpHeight 0.5 and gravity 20 give the square root of 20, about 4.47
    /// units per second.
    /// </summary>
    float CalculateJumpVerticalSpeed (float targetJumpHeight) 
    {
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}

	void DidJump ()
    {
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;
        lastJumpStartHeight = transform.position.y;
		// Setting the request time back to -10 keeps the same request from triggering another
		// jump.
		lastJumpButtonTime = -10.0f;
		_characterState = CharacterState.Jumping;

        if (anim)
        {
            anim.SetBool("Jumping", true);
        }
    }

    public void WakeUp()
    {
        // The body runs once: after this, AttackMode is cleared only by Despawn, so the unit keeps
        // chasing until it despawns.
        if (!AttackMode)
        {
            AttackMode = true;
            enemyParty.AddToEnemyList(gameObject);
            party.SetInCombat(true);
            myStats.SetHud(true);
        }
    }
    public void MoveToRandomPoint()
    {
        patrolDirection = RandomPoint- transform.position;
        
    }
    public void Patrol()
    {
        // Needs at least two waypoints. The unit advances when within about 1.22 units (squared
        // distance under 1.5) or when changeDirectionTime runs out, wrapping to index 0 after the
        // last waypoint.
        if (MoveToPoints.Count > 1)
        {
            Vector3 tempdir = MoveToPoints[dirCount] - transform.position;
            float dist = tempdir.sqrMagnitude;
            if (dist < 1.5f)
            {
                dirCount++;
                if (dirCount >= MoveToPoints.Count)
                {
                    dirCount = 0;
                }
            }
            patrolDirection = tempdir;
            if (changeDirectionTime <= 0)
            {
                changeDirectionTime = changeDirectionTimeMax;
                dirCount++;
                if (dirCount >= MoveToPoints.Count)
                {
                    dirCount = 0;
                }
            }
            changeDirectionTime -= dt;

        }
        
    }
    void IsNearPlayer()
    {
        // Acts only while not in attack mode. The HUD is shown under 37.5 units and hidden over
        // 55.5, and keeps its state between the two. Under 25 units the unit wakes; otherwise
        // non-flyers patrol.
        if (!AttackMode)
        {
            float Dist = Vector3.Distance(transform.position, Player.transform.position);
            GameObject HUD = gameObject.GetComponent<CombatStats>().HUDPanel;
            if (Dist > DESPAWN_DIST)
            {
                // Despawn deactivates the object; Update checks activeSelf right after
                // IsNearPlayer returns.
                Despawn();
            }
            if (Dist < 37.5f)
            {
                if (HUD)
                {
                    HUD.SetActive(true);
                }
            }
            else
            {
                if (Dist > 55.5f)
                {
                    if (HUD)
                    {
                        HUD.SetActive(false);
                    }
                }
            }            
            if (Dist < 25.0f)
            {
                WakeUp();
            }
            else
            {
                AttackMode = false;
                if (aiPlan != AIPLAN.FLYANDSHOOT)
                {
                    Patrol();
                }
           }
        
        }
    }
    void CheckAiPlan()
    {
        // Called only from the PATROL_MOVE case. An ongoing melee attack forces chasing; otherwise
        // the retreat lasts until AiChangeTimer drops below zero, and the timer is then reset to
        // 2.5.
        if (attacking)
        {
            AiState = AISTATE.MOVE_TO_TARGET;
        }
        else
        {
            if (AiState == AISTATE.PATROL_MOVE)
            {
                AiChangeTimer -= dt;
                if (AiChangeTimer < 0)
                {
                    AiChangeTimer = 2.5f;
                    AiState = AISTATE.MOVE_TO_TARGET;
                }
            }
        }
    }
	//------------------------------------------------------------------------
	void Update() 
    {
        // Example at 20 fps (deltaTime 0.05): the first frame accumulates 0.05, which is under
        // 0.1, and returns; the second reaches 0.1 and runs with a dt of 0.1. At 60 fps the inner
        // check fails, so every frame runs with its own deltaTime.
        CurrentUpdateTime += Time.deltaTime;
        if (CurrentUpdateTime < UpdateRatePerSecond)
        {
            if (1.0f / Time.deltaTime < 30)
            {
                return;
            }
        }
        dt = CurrentUpdateTime;
        CurrentUpdateTime = 0.0f;

        if (Dead)
        {
            return;
        }
        // A Dying unit still runs the rest of Update, such as gravity and grounding, until the
        // countdown destroys it.
        if (Dying)
        {
            dyingTime -= dt;
            if (dyingTime <= 0)
            {
                Dead = true;
                myStats.DestroyHud();
                Destroy(this.gameObject);
            }
        }
        // A creature being summoned does nothing else until its ritual time runs out.
        if (BeingSummoned)
        {
            CurrentSummonTime -= dt;
            if (CurrentSummonTime <= 0)
            {
                BeingSummoned = false;
                anim.SetBool("Summoning", false);
            }
            return;
        }
        IsNearPlayer();        
        // IsNearPlayer may have despawned the unit.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        // Melee hits are resolved here once attackHitTime runs out, driven by this timer and not
        // by the animation.
        if (attacking)
        {
            attackHitTime -= dt;
            if (attackHitTime <= 0.0f)
            {
                DoAttackHitCalculation();
            }
        }

        // Effects run before the state handlers so that vert_speed is rebuilt before they override
        // it.
        ApplyEffects();
        if (!Dying)
        {
            switch (AiState)
            {
                case AISTATE.MOVE_TO_TARGET:
                    UpdateSmoothedMovementDirection();
                    break;
                case AISTATE.PATROL_MOVE:
                    // Heads toward RandomPoint; CheckAiPlan then decides when to resume chasing.
                    MoveToRandomPoint();
                    UpdateSmoothedMovementDirection();
                    CheckAiPlan();
                    break;
            }
            if (!this.gameObject.activeSelf)
            {
                return;
            }
        }

        ApplyGravity();
        ApplyJumping();

        //ALWAYS MOVE
        Vector3 movement = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0) + inAirVelocity;
		movement *= dt;
		CharacterController cc = GetComponent<CharacterController> ();
		if (cc)
		{
			//stop moving left and right - so silly AI enemies cant collision
			if (isDisabled())
			{
				// Dying, dead or summoning units still fall but do not move horizontally.
				movement.x =0;
				movement.z=0;
			}
			// These flags are what IsGrounded reads for the rest of this step and in ApplyGravity
			// and ApplyJumping on the next step.
			collisionFlags = cc.Move(movement);
		}

        // On the ground the body faces moveDirection; in the air it faces its actual horizontal
        // motion, and turning is skipped when that motion is nearly zero.
        if (IsGrounded())
        {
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
            if (anim)
                anim.SetBool("Jumping", false);
            // Landing clears air control and ends the jump; DidLand is broadcast to any component
            // that handles it.
            lastGroundedTime = Time.time;
			inAirVelocity = Vector3.zero;
			if (jumping) 
            {
				jumping = false;
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			}
		}
    }
	//------------------------------------------------------------------------
	void OnControllerColliderHit (ControllerColliderHit hit) 
    {
		if (hit.moveDirection.y > 0.01f) 
			return;
	}
	
	float GetSpeed () {
		return moveSpeed;
	}
	
	bool IsJumping () {
		return jumping;
	}
	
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
	
	bool IsMoving ()  {
		// Reads the raw Vertical and Horizontal input axes and is true when the sum of their
		// absolute values exceeds 0.5.
		return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5f;
	}

	bool HasJumpReachedApex () {
		return jumpingReachedApex;
	}

	bool IsGroundedWithTimeout () {
		// True for groundedTimeout (0.25 seconds) after the last ground contact recorded by
		// Update.
		return lastGroundedTime + groundedTimeout > Time.time;
	}

	//------------------------------------------------------------------------
	void  Reset (){
		// Unity calls Reset in the editor when the component is added or reset, so new instances
		// get this tag.
		gameObject.tag = "teamfightall";
	}
	//------------------------------------------------------------------------
	void SetMeleeAttack(bool meleeAttacking)
    {
        // Keeps the weapon trail and the MeleeAttack animator flag in step; each is skipped when
        // missing.
        if (trailRenderer)
        {
            if (meleeAttacking)
            {
                trailRenderer.enabled = true;
            }
            else
            {
                trailRenderer.enabled = false;
            }
        }
		if (anim)
		{
			anim.SetBool("MeleeAttack",meleeAttacking);
		}
	}
	//------------------------------------------------------------------------
	public void StartMeleeAttack()
	{
        // Ignored while an attack or spell is already in progress, so a repeated call does not
        // restart the hit countdown.
        if (attacking || castingSpell )
		{
			return;
		}
		if (anim)
		{
			anim.SetBool("MeleeAttack",true);
		}
		attackHitTime = attackHitResetTime;
		attacking = true;
	}
	//------------------------------------------------------------------------
	void GiveDamageTo(Transform Enemy)
	{
		// Damage is applied as a negative health change of totalPhysicalDamage; if either
		// CombatStats is missing, nothing is applied and a message is logged.
		CombatStats enemyStats = Enemy.gameObject.GetComponent<CombatStats>();
		if (myStats && enemyStats)
		{
			enemyStats.ChangeHealth(-1 * myStats.totalPhysicalDamage, DAMAGETYPE.PHYSICAL);
		}	
		else if (!myStats)
		{
			Debug.Log("Missing myStats combatstats" + gameObject.name);
		}
		else if (!enemyStats)
		{
			Debug.Log("Missing combatstats" + Enemy.gameObject.name);
		}
		
	}
	//------------------------------------------------------------------------
	void MakeHitEffect(Vector3 v)
	{
		if (hitEffect)
		{
			Instantiate(hitEffect, v, transform.rotation);
		}
		else
		{
			Debug.Log("Missing hitEffect" + gameObject.name);
		}
		
	}
	//------------------------------------------------------------------------
	public void DoAttackHitCalculation()
	{
        // First tries a plain distance test against the target and falls back to a short raycast
        // only when that fails. Either way the attack flag and the animation end, so each
        // StartMeleeAttack gives at most one hit.
        if (targetTransform)
        {
			targetDist = Vector3.Distance(targetTransform.position, transform.position);
            if (targetDist < MeleeRange)
            {
				//KABOOM!  attack is good...
				Vector3 kaboom = targetTransform.position;
				// The effect is placed 1.3 units above the target's origin.
				kaboom.y += 1.3f;
				MakeHitEffect(kaboom);
				GiveDamageTo(targetTransform);//give damage
				attacking = false;
				anim.SetBool("MeleeAttack", false);
				return;
            }
        }

		//up above 
		Vector3 direction = new Vector3(0.0f, 1.0f, 0.0f) +  GetDirection().normalized / 4.0f;
		// The ray starts 1 unit up and a quarter unit along the heading and reaches 1.8 units
		// forward; only objects tagged Party or Player take damage from it.
		Ray ray = new Ray(transform.position + direction, transform.forward);
		RaycastHit hitResult;
		if (Physics.Raycast(ray, out hitResult, 1.8f))
        {
			if (hitResult.transform.tag == "Party" || hitResult.transform.tag == "Player")
			{
				Vector3 kaboom = hitResult.point;
				kaboom.y -= 1.3f;
				MakeHitEffect(kaboom);
				CombatStats enemyStats = hitResult.collider.gameObject.GetComponent<CombatStats>();
				if (myStats && enemyStats)
				{
					enemyStats.ChangeHealth(-1 * myStats.totalPhysicalDamage, DAMAGETYPE.PHYSICAL);
				}
                else if (!myStats)
                {
                    Debug.Log("Missing combatstats" + gameObject.name);
                }
				else if (!enemyStats)
				{
					Debug.Log("Missing combatstats" + hitResult.collider.gameObject.name);
				}

			}
		}
		
		// Draws the swing in the editor for 5 seconds.
		Debug.DrawLine(ray.origin, ray.origin+2.0f*transform.forward, Color.green, 5.0f);
		
		attacking = false;
		if (anim)
		{
			anim.SetBool("MeleeAttack",false);
		}
	}
	//------------------------------------------------------------------------
	public void MoveToRandomLocation()
	{
	}
    public void HitAndRun(Vector3 EnemyPosition)
    {
        // Past 27 units it uses the walking attack to close in. Inside that range it melees when
        // close enough, and otherwise casts with the priority summon, then disable, then damage.
        // The retreat comes from DelayResetSpell switching to PATROL_MOVE with a point away from
        // the target.
        FacingEnemy = true;

        Vector3 Delta = EnemyPosition - transform.position;
        float dist = Delta.magnitude;
        if (dist > 27.0f)
        {
            WalkTowardsandStartMeleeAttack(EnemyPosition);
            return;
        }
        enemyDirection = Delta.normalized;

        //target too far away - lose it
        if (dist > DESPAWN_DIST)
        {
            Despawn();
            return;
        }
        if (dist < MeleeRange)
        {
            StartMeleeAttack();
            vert_speed = 0.0f;
            if (!canAttackAndCast)
            {
                return;
            }
        }
        if (myStats.Summon.Length > 0)
        {
            CastSpell(ACTIONS.SUMMON);
        }
        else if (disableprojectile)
        {
            CastSpell(ACTIONS.DISABLE);
        }
        else if (projectile)
        {
            CastSpell(ACTIONS.DAMAGE);
        }
    }

    public void WalkTowardsandStartMeleeAttack(Vector3 EnemyPosition)
    {
        // Points enemyDirection at the target; vert_speed stays as ApplyEffects built it unless
        // one of the cases below overrides it.
        FacingEnemy = true;

        Vector3 Delta = EnemyPosition - transform.position;
        if (aiPlan != AIPLAN.FLYANDSHOOT)
        {
            Delta.y = 0;
        }
        float dist = Delta.magnitude;

        enemyDirection = Delta.normalized;

        if (aiPlan == AIPLAN.FLYANDSHOOT)
        {
            // Flyers nearly stop once within 10 units of the target and within 4 units above or
            // below it.
            if (dist < 10.0f && Delta.y < 4f && Delta.y > -4.0f)
            {
                vert_speed = 0.001f;
            }
            else
            {
                horiz_speed = 0.0f;
            }
        }
        //target too far away - lose it
        if (dist > DESPAWN_DIST)
        {
            Despawn();
            return;
        }

        // A stuck unit (isArmyMoving returned false) that is not late in dying is given a forward
        // push of 0.4.
        if (!isArmyMoving() && dyingTime > 5.0f)
        {
            vert_speed = 0.4f;//move in close to try and dislodge
        }

        if (dist < MeleeRange)
        {
            StartMeleeAttack();
            vert_speed = 0.0f;
            if (!canAttackAndCast)
            {
                return;
            }
        }
        // Casting happens only when forward speed is under 0.5 (STANDANDSHOOT, stuck, slowed or
        // mid-attack), or for mages; the choice order is summon, then disable projectile, then
        // damage projectile.
        if (vert_speed < 0.5f || myStats.Class == CLASS.MAGE)
        {
            if (myStats.Summon.Length > 0)
            {
                CastSpell(ACTIONS.SUMMON);
            }
            else if (disableprojectile)
            {
                CastSpell(ACTIONS.DISABLE);
            }
            else if (projectile)
            {
                CastSpell(ACTIONS.DAMAGE);
            }
        }
    }

	
	//------------------------------------------------------------------------
    public void FaceAndStartMeleeAttack(Vector3 EnemyPosition)
    {
        // Turns toward the position and starts a melee attack without moving in.
        FacingEnemy = true;

        Vector3 Delta = EnemyPosition - transform.position;
        if (aiPlan != AIPLAN.FLYANDSHOOT)
        {
            Delta.y = 0;
        }

        enemyDirection = Delta.normalized;

        StartMeleeAttack();
    }
    public void setFacingEnemy(bool faceEn)
    {
        FacingEnemy = faceEn;
    }
	//------------------------------------------------------------------------
	public void StartDying()
	{
        anim.SetBool("Dead", true);
		Dying = true;
		dyingTime = 10.0f;
        // If this unit was summoned, its summoner also drops it from its creature list and frees
        // its leadership.
        if (myStats.Summoner)
        {
            AIEnemy summonerai = myStats.Summoner.GetComponent<AIEnemy>();
            summonerai.RemoveSummonedArmy(gameObject);
        }
	}

    private void ChangeAiState(AISTATE newState)
    {
        // Entering PATROL_MOVE picks a new RandomPoint within 15 units: away from the target for
        // HITANDRUN and anywhere for NORMAL; other plans keep the previous point.
        AiState = newState;
        if (newState == AISTATE.PATROL_MOVE)
        {
            if (aiPlan == AIPLAN.HITANDRUN)
            {
                RandomPoint = CreateNearbyPointAwayFromEnemy(transform.position, 15f);
            }
            else if (aiPlan == AIPLAN.NORMAL)
            {
                RandomPoint = CreateNearbyRandomPoint(transform.position, 15f);
            }
        }
    }

    IEnumerator DelayResetSpell()
    {
        // After a spell fires, a chasing unit retreats for about 0.42 seconds through
        // AiChangeTimer, and castingSpell stays set for 0.44 seconds. The next spell can therefore
        // start about 0.84 seconds after the first was requested.
        if (AiState == AISTATE.MOVE_TO_TARGET)
        {
            ChangeAiState(AISTATE.PATROL_MOVE);
            AiChangeTimer = 0.42f;
        }
        yield return new WaitForSeconds(0.44f);
        castingSpell = false;       
    }
    IEnumerator FaceEnemyBeforeSpellCast()
    {
        // Waits half a second and then sets FacingEnemy.
        yield return new WaitForSeconds(0.5f);
        setFacingEnemy(true);
    }
    float CalcUpForce()
    {
        // Lob strength by distance: over 25 gives 7, over 20 gives 1, over 10 gives 0.5, and
        // anything else gives 0. Example: 22 units returns 1.
        targetDist = Vector3.Distance(targetTransform.position, transform.position);

        if (targetDist > 25)
        {
            return 7.0f;
        }
        if (targetDist > 20)
        {
            return 1.0f;
        }
        if (targetDist > 10)
        {
            return 0.5f;
        }
        return 0.0f;
    }
    IEnumerator BreathDamage(float Damage, Vector3 pos, float range)
    {
        // Deals three damage pulses 0.5 seconds apart, each centred on the unit's position at that
        // moment and worth units * magicDamgePerUnit.
        List<EffectBase> breathEffects = new List<EffectBase>();
        EffectBase effbase = new EffectBase();
        effbase.effectType = EFFECTS.DAMAGE;
        effbase.Damage = myStats.units * myStats.magicDamgePerUnit;
        breathEffects.Add(effbase);
        yield return new WaitForSeconds(0.5f);
        Party.party.ExplodeInRadius(breathEffects, range, transform.position);
        yield return new WaitForSeconds(0.5f);
        Party.party.ExplodeInRadius(breathEffects, range, transform.position);
        yield return new WaitForSeconds(0.5f);
        Party.party.ExplodeInRadius(breathEffects, range, transform.position);
    }
    IEnumerator DelayCastSpell(ACTIONS st)
    {
        // After 0.4 seconds it schedules the cooldown reset, ends the cast animation and fires the
        // chosen spell.
        yield return new WaitForSeconds(0.4f);
        StartCoroutine(DelayResetSpell());
        anim.SetBool("castSpell", false);
        float speed = 5.0f;
        Vector3 position;
        // Spells leave from ProjectilePoint when it is set, otherwise from 0.4 units ahead of and
        // 1.5 units above the origin.
        if (ProjectilePoint)
        {
            position = ProjectilePoint.position;
        }
        else
        {
            position = transform.position + (transform.TransformDirection(Vector3.forward * 0.4f));
            position.y += 1.5f;
        }

        if (st == ACTIONS.SUMMON)
        {
            GameObject StackToSummonOn = null;
            // RandomSummon tries one random entry; if that entry cannot be summoned, the action
            // falls through to the damage spell below.
            GameObject SummonCandidate = RandomSummon(ref StackToSummonOn);

            if (SummonCandidate == null)
            {
                st = ACTIONS.DAMAGE;//skip to damage
            }
            else
            {
                if (StackToSummonOn == null)//no stack of this type
                {
                    Vector3 summonPos = transform.position;
                    // New creatures appear 4 to 7 units along x and 4 to 7 units up along y.
                    summonPos.x = Random.Range(0, 3.0f) + summonPos.x + 4.0f;
                    summonPos.y = Random.Range(0, 3.0f) + summonPos.y + 4.0f;
                    SummonCreature(SummonCandidate, summonPos);
                }
                else//increase stack by modifier
                {
                    // When a creature of the same name already exists, its stack grows instead of
                    // a new creature being spawned.
                    CombatStats summonedStats = StackToSummonOn.GetComponent<CombatStats>();
                    summonedStats.SummonAddToStack(myStats.totalMagicDamage);
                }
            }
        }

        if (st == ACTIONS.DAMAGE)
        {
            bool UseProjectile = true;
            if (BreathPrefab)
            {
                Vector3 delta = targetTransform.position-transform.position;
                delta.y = 0;
                float dist = delta.magnitude;
                // Breath is used only when the target is within 10 horizontal units; otherwise the
                // projectile path runs.
                if (dist < 10)
                {
                    GameObject breath = Instantiate(BreathPrefab, BreathParent ? BreathParent.position : position, Quaternion.identity) as GameObject;
                    UseProjectile = false;
                    MasterAudio.PlaySound("BreathAttack",1.0f);
                    if (BreathParent)
                    {
                        breath.transform.parent = BreathParent;
                        breath.transform.rotation = BreathParent.rotation;
                    }

                    float Damage = myStats.units * myStats.magicDamgePerUnit;
                    Vector3 pos = position + transform.TransformDirection(Vector3.forward) * 4.0f;
                    StartCoroutine(BreathDamage(-Damage, pos, 7));
                }
            }
            if (UseProjectile)
            {
                if (projectile)
                {
                    // Fires one projectile per launch point, or a single projectile from position
                    // when there are no launch points.
                    int Projectiles = 1;
                    if (LaunchPoints.Count >= 1)
                    {
                        Projectiles = LaunchPoints.Count;
                        position = LaunchPoints[0].position;

                    }
                    Transform originalTarget = targetTransform;
                    int armyCount = 0;
                    for (int i = 0; i < Projectiles; i++)
                    {
                        // The first projectile keeps the current target; later ones cycle through
                        // the party's armies, or go to the player when there are none.
                        if (i >= 1)
                        {
                            position = LaunchPoints[i].position;
                            if (party.Armies.Count >= 1)
                            {
                                targetTransform = party.Armies[armyCount].transform;
                            }
                            else
                            {
                                targetTransform = party.thePlayer.transform;
                            }
                            armyCount++;
                            if (armyCount >= party.Armies.Count)
                            {
                                armyCount = 0;
                            }
                        }
                        Rigidbody clone = Instantiate(projectile, position, transform.rotation) as Rigidbody;
                        ProjectileCollision pc = clone.gameObject.GetComponent<ProjectileCollision>();
                        pc.EnemyTarget = targetTransform;
                        pc.heatSeeking = true;
                        EffectBase effbase = new EffectBase();
                        effbase.effectType = EFFECTS.DAMAGE;
                        // Example: 4 units at 5 damage per unit make 20, which 4 launch points
                        // split into 5 each; with 0 units the base is 0.65 * magicDamgePerUnit.
                        effbase.Damage = myStats.units * myStats.magicDamgePerUnit;
                        if (myStats.units == 0)
                        {
                            effbase.Damage = 0.65f * myStats.magicDamgePerUnit;
                        }
                        if (LaunchPoints.Count >= 1)
                        {
                            //divide each attack evenly
                            effbase.Damage = effbase.Damage / LaunchPoints.Count;
                        }
                        pc.EffectList.Add(effbase);
                        Vector3 projectileDir = Vector3.forward;
                        float yoffset = targetTransform.position.y - transform.position.y;
                        // The aim tilts down or up by 0.3 when the target is more than 1.5 units
                        // lower or higher.
                        if (Mathf.Abs(yoffset) > 1.5f)
                        {
                            if (targetTransform.position.y < transform.position.y)
                            {
                                projectileDir.y = -0.3f;
                            }
                            else
                            {
                                projectileDir.y = 0.3f;
                            }
                        }

                        // Projectiles whose prefab sets UpForce get a lob based on distance, and
                        // the launch speed is set to the same value.
                        if (pc.UpForce > 0)
                        {
                            pc.UpForce = CalcUpForce();
                            speed = pc.UpForce;
                            projectileDir.y += pc.UpForce;

                        }
                        clone.velocity = transform.TransformDirection(projectileDir * speed);
                        // Each projectile is removed after 3 seconds whether or not it hits.
                        Destroy(clone.gameObject, 3);

                    }
                    // Restores the target that was swapped out for the extra projectiles, since
                    // CalcUpForce and the aim above read targetTransform.
                    targetTransform = originalTarget;
                }
                else
                {
                    Debug.Log(" NO projectile on " + gameObject.name);
                }
            }
        }
        else if (st == ACTIONS.BUFF)
        {
            if (myStats.BuffPowers.Length > 0)
            {
                // Each buff prefab is spawned on the target and parented to it; the prefab's Buff
                // type decides which stat changes.
                foreach (GameObject GO in myStats.BuffPowers)
                {
                    GameObject instantiated = (GameObject)(Instantiate(GO, targetTransform.position, targetTransform.rotation));
                    instantiated.transform.parent = targetTransform;

                    CombatStats friendlyStats = targetTransform.gameObject.GetComponent<CombatStats>();

                    Buff aBuff = GO.GetComponent<Buff>();
                    if (!aBuff)
                    {
                        Debug.Log("buff missing om " + GO.name);
                    }
                    switch (aBuff.effectType)
                    {
                        case EFFECTS.SHIELD:
                            friendlyStats.ChangeShield(myStats.magicDamgePerUnit * myStats.units);
                            break;
                        case EFFECTS.HEAL:
                            friendlyStats.ChangeHealth(myStats.totalMagicDamage, DAMAGETYPE.MAGIC);
                            break;
                        case EFFECTS.ARMOUR:
                            EffectBase eff = null;
                            if (friendlyStats.tpc)
                            {
                                eff = friendlyStats.tpc.HasEffect(EFFECTS.ARMOUR);
                            }
                            else if (friendlyStats.ai)
                            {
                                eff = friendlyStats.ai.HasEffect(EFFECTS.ARMOUR);
                            }
                            // An existing armour effect only has its Duration refreshed to
                            // initialDuration. A new one starts at 10 seconds and adds 0.25 to
                            // both defences, which ApplyEffects takes away when it expires.
                            if (eff != null)
                            {
                                eff.Duration = eff.initialDuration;
                            }
                            else
                            {
                                eff = new EffectBase();
                                eff.Duration = 10.0f;
                                eff.initialDuration = 30.0f;
                                eff.effectType = EFFECTS.ARMOUR;
                                friendlyStats.currentMagicDefence += 0.25f;
                                friendlyStats.currentPhysicalDefence += 0.25f;
                                if (friendlyStats.tpc)
                                {
                                    friendlyStats.tpc.AddToEffectList(eff);
                                }
                                else if (friendlyStats.ai)
                                {
                                    friendlyStats.ai.AddToEffectList(eff);
                                }
                            }
                            break;
                    }
                }
            }
        }
		else if (st == ACTIONS.DISABLE)
		{
            if (disableprojectile)
            {
                Rigidbody clone = Instantiate(disableprojectile, position, transform.rotation) as Rigidbody;
                ProjectileCollision pc = clone.gameObject.GetComponent<ProjectileCollision>();
                pc.EnemyTarget = targetTransform;
                pc.heatSeeking = true;
                // The projectile prefab lists its effects; SLOW carries 75% of the damage value.
                foreach (EFFECTS eff in pc.effects)
                {
                    switch (eff)
                    {
                        case EFFECTS.SLOW:
                            EffectSlow effslow = new EffectSlow();
                            effslow.Damage = myStats.units * myStats.magicDamgePerUnit * 0.75f;
                            if (myStats.units == 0)
                            {
                                effslow.Damage = 0.65f * myStats.magicDamgePerUnit * 0.75f;
                            }
                            effslow.effectType = EFFECTS.SLOW;
                            pc.EffectList.Add(effslow);
                            break;
                        case EFFECTS.DAMAGE:
                            EffectBase effb = new EffectBase();
                            effb.effectType = EFFECTS.DAMAGE;
                            effb.Damage = myStats.units * myStats.magicDamgePerUnit;
                            if (myStats.units == 0)
                            {
                                effb.Damage = 0.65f * myStats.magicDamgePerUnit;
                            }
                            pc.EffectList.Add(effb);
                            break;
                        default:
                            Debug.Log("Unknow Effect!");
                            break;
                    }
                }

                clone.velocity = transform.TransformDirection(Vector3.forward * speed);
                Destroy(clone.gameObject, 3);
            }
            else
            {
                Debug.Log(" NO disableprojectile on " + gameObject.name);
            }
        }
    }
	//------------------------------------------------------------------------
	void SetupSpellCast(bool animate, ACTIONS st)
    {
        // castingSpell is set before the coroutine starts, so CastSpell rejects new requests
        // immediately.
        castingSpell = true;
		if (animate)
		{
			anim.SetBool("castSpell",true);
		}
        StartCoroutine(DelayCastSpell(st));
    }
    public void CastSpell(ACTIONS st)
    {
        // During a melee attack a spell is allowed only with canAttackAndCast, and then without
        // the cast animation.
        if (castingSpell)
        {
            return;
        }
        if (attacking)
        {
            if (canAttackAndCast)
            {
                SetupSpellCast(false, st);//dont animate
            }
            else
            {
                return;
            }
        }
        else
        {
            SetupSpellCast(true, st);
        }
    }
    public void SettargetTransform(Transform target, bool tauntCast)
    {
        // While a taunt effect is active, only a call with tauntCast true can change the target.
        EffectBase tauntEffect  = HasEffect(EFFECTS.TAUNT);
        if ((tauntEffect==null)||(tauntCast))
        {
            targetTransform = target;
        }
    }
    public GameObject RandomSummon(ref GameObject StackToSummonOn)
    {
        if (myStats.Summon.Length > 0)
        {
            // Picks one entry at random and returns it only if CanISummon accepts it; otherwise
            // returns null.
            int summonIndex = Random.Range(0, myStats.Summon.Length);
            GameObject ret= myStats.Summon[summonIndex];
            if (CanISummon(ret, ref StackToSummonOn))
            {
                return ret;
            }
        }
        return null;
    }
    public GameObject CanISummon(GameObject GO, ref GameObject StackToSummonOn)
    {
        // Leadership is checked first, even when stacking. A tracked creature whose name matches
        // the candidate becomes the stack; otherwise a new creature is allowed only while fewer
        // than MaxNoOfSummonedArmies exist. Names can match because SummonCreature strips the
        // (Clone) suffix.
        StackToSummonOn = null;
        if (HasEnoughLeadershipToSummon(GO))
        {
            //has this guy been summoned before - if so just get stats again
            foreach (GameObject g in SummonedCreatures)
            {
                if (g.name == GO.name)
                {
                    StackToSummonOn = g;
                    return GO;
                }
            }
            //otherwise summon a new guy
            if (SummonedCreatures.Count < myStats.MaxNoOfSummonedArmies)
            {
                return GO;
            }
        }
        return null;
    }
    public GameObject FindSomethingToSummon(ref GameObject StackToSummonOn)
    {
        // Unlike RandomSummon, it tries each entry in order and returns the first that passes.
        StackToSummonOn = null;
        if (myStats.Summon.Length > 0)
        {
            foreach (GameObject GO in myStats.Summon)
            {
                if (CanISummon(GO, ref StackToSummonOn))
                {
                    return GO;
                }
            }
        }
        return null;
    }
    public void RemoveSummonedArmy(GameObject DeadSummoned)
    {
        // The leadership in use is recomputed from the remaining creatures rather than
        // decremented.
        SummonedCreatures.Remove(DeadSummoned);
        RecalulateCurrentLeadershipSummoned();
    }
    public void RecalulateCurrentLeadershipSummoned()
    {
        float leadershipUsed = 0;
        foreach (GameObject g in SummonedCreatures)
        {
            CombatStats stats = g.GetComponent<CombatStats>();
            leadershipUsed += stats.TotalLeadership;
        }
        myStats.CurrentLeadershipSummoned = leadershipUsed;
    }
    public bool HasEnoughLeadershipToSummon(GameObject GO)
    {
        CombatStats stats = GO.GetComponent<CombatStats>();
        // Example: with 6 in use, a candidate of 5 and a limit of 10, the total is 11 and the
        // summon is refused; a total of exactly 10 is allowed.
        float TotalLeadershipSimulated = stats.TotalLeadership + myStats.CurrentLeadershipSummoned;
        if (TotalLeadershipSimulated > myStats.TotalSummoningLeadership)
        {
            return false;
        }
        return true;
    }
    public void SummonCreature(GameObject GO, Vector3 position)
    {
        // The new creature is registered, scaled from totalMagicDamage, put into its summoning
        // ritual with this unit as summoner, and the leadership total is recomputed.
        GameObject ret = Instantiate(GO, position, transform.rotation) as GameObject;
        position = transform.position + (transform.TransformDirection(Vector3.right * 2.5f));
        SummonedCreatures.Add(ret);
        // Stripping the suffix lets CanISummon match later summons of the same prefab by name.
        ret.name = ret.name.Replace("(Clone)", string.Empty);
        CombatStats stats = ret.GetComponent<CombatStats>();
        stats.InitialiseSummon(myStats.totalMagicDamage);
        AIEnemy ai = ret.GetComponent<AIEnemy>();
        ai.PlaySummonRitual(gameObject);
        RecalulateCurrentLeadershipSummoned();
    }
    public void PlaySummonRitual(GameObject Summoner)
    {
        // Freezes this creature in Update for InitialSummonTime seconds and records who summoned
        // it, so StartDying can notify the summoner.
        BeingSummoned = true;
        CurrentSummonTime = InitialSummonTime;
        CombatStats stats = gameObject.GetComponent<CombatStats>();
        stats.Summoner = Summoner;
        anim.SetBool("Summoning",true);
    }
    public bool isDisabled()
    {
        // True while dying, dead or being summoned; Update then zeroes horizontal movement.
        if ((Dying)||(Dead)||(BeingSummoned))
        {
            return true;
        }
        return false;
    }
    public void Despawn()
    {
        // Hands this object to a spawner for reuse: its own spawner when set, otherwise a new
        // generic spawner created here. In both cases it hides the unit and its HUD, leaves the
        // enemy list, ends combat once no enemies remain, moves the unit to the spawner and clears
        // the attack and casting flags.
        if (spawnEnemy)
        {
            spawnEnemy.Respawn = gameObject;
            // Callers in Update check activeSelf after code that may reach here, and stop once the
            // object is inactive.
            gameObject.SetActive(false);
            GameObject HUD = gameObject.GetComponent<CombatStats>().HUDPanel;
            if (HUD)
            {
                HUD.SetActive(false);
            }
            enemyParty.RemoveEnemy(gameObject);
            if (enemyParty.AllEnemiesDead())
            {
                party.SetInCombat(false);
            }
            spawnEnemy.spawned = false;
            transform.position = spawnEnemy.transform.position;
            AttackMode = false;
            attacking = false;
            castingSpell = false;
        }
        else
        {
            GameObject genericSpawner = (GameObject)Instantiate(prefabHolderScript.GenericSpawn, transform.position, transform.rotation);
            SpawnEnemy tempSpawn = genericSpawner.GetComponent<SpawnEnemy>();
            tempSpawn.Respawn = gameObject;
            gameObject.SetActive(false);
            GameObject HUD = gameObject.GetComponent<CombatStats>().HUDPanel;
            if (HUD)
            {
                HUD.SetActive(false);
            }
            enemyParty.RemoveEnemy(gameObject);
            if (enemyParty.AllEnemiesDead())
            {
                party.SetInCombat(false);
            }
            tempSpawn.spawned = false;
            transform.position = tempSpawn.transform.position;
            AttackMode = false;
            attacking = false;
            castingSpell = false;
        }
    }
}
