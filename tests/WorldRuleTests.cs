/*
 * Plays the example level after NewGame and checks world rules by reading component state, HUD
 * labels, sounds and log output. Every test starts with NewGame, so each one sets up its own
 * state. Run takes scripted steps that move the player by axis, wait game time, click HUD paths,
 * press keys and call panel methods. RunUntil is given a condition and a time limit, and its
 * optional third argument samples state while it waits. Ghoul makes extra ghouls from the
 * spawner's prefab, and Ghouls counts clones by name, so spawned and hand-made ghouls are counted
 * together.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the world jobs rest on: spawners, the enemy party, a HUD click that must not also
/// attack, mounting in a sub level, the portal, projectiles and explosions. Played in the example's
/// level after New Game; extra enemies are made from the spawners' own prefabs, as SpawnEnemy does.
/// </summary>
public class WorldRuleTests : WorldTest
{
    /// <summary>A ghoul from the ghoul spawner's prefab, at that place.</summary>
    static AIEnemy Ghoul(Vector3 at) =>
        ((GameObject)Object.Instantiate(Obj("SpawnGhouls").GetComponent<SpawnEnemy>().Enemy, at, Quaternion.identity)).GetComponent<AIEnemy>();

    /// <summary>
    /// Counts by clone name, so a ghoul from the spawner and one from Ghoul count alike, whether
    /// alive or dead.
    /// </summary>
    static int Ghouls() => Engine.AllObjects(true).Count(g => g.name == "Ghoul(Clone)");

    /// <summary>What one unit is worth in leadership (CombatStats.CalculateLeadershipOfOne, under 250 health).</summary>
    static float Worth(CombatStats s) => s.Health + 25 * s.meleeDamage + 25 * s.magicDamgePerUnit + 200 * s.basePhysicalDefence + 200 * s.base1MagicDefence;

    [Fact]
    public void SpawnEnemy_spawns_once_for_Player1_only_with_a_stack_worth_its_Leadership_and_its_quest()
    {
        NewGame();
        SpawnEnemy spawner = Get<SpawnEnemy>("SpawnGhouls");
        CombatStats prefab = spawner.Enemy.GetComponent<CombatStats>();
        // Set before any walking so the spawned stack is sized from these values; questNo 7 is
        // then checked to be copied onto the unit.
        spawner.Leadership = 1000;
        spawner.questNo = 7;

        // The Knight standing in the sphere brings nothing out.
        Obj("Knight").transform.position = spawner.transform.position;
        // After a short wait the Knight has set nothing off, because only Player1 triggers the
        // spawner.
        Run("wait 0.1");
        Assert.Equal(0, Ghouls());
        Assert.False(spawner.spawned);

        // Walks Player1 forward for 1.6 seconds, far enough to enter the spawner's sphere.
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0");
        CombatStats ghoul = Get<CombatStats>("Ghoul(Clone)");
        // The stack size is Leadership over one unit's worth, truncated: a worth of 300 would give
        // (int)(1000 / 300) = (int)3.33 = 3 units.
        Assert.Equal((int)(1000 / Worth(prefab)), ghoul.units);
        Assert.Equal(ghoul.units, ghoul.OriginalUnits);
        Assert.Equal(7, ghoul.questNo);
        Assert.Same(spawner, ghoul.ai.spawnEnemy);
        Assert.True(spawner.spawned);

        // Out and in again: still the one ghoul; and none once it is dead.
        Run("axis Vertical -1", "wait 1.5", "axis Vertical 1", "wait 1.5", "axis Vertical 0");
        // Leaving and re-entering spawns nothing more while spawned is true.
        Assert.Equal(1, Ghouls());
        ghoul.ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);
        Assert.True(spawner.GetSpawnedUnitIsDead());
        spawner.spawned = false; // even so, a spawner whose unit died brings nothing out
        // The count of 1 here is the dead ghoul's own object, still in the scene.
        Run("axis Vertical -1", "wait 1.5", "axis Vertical 1", "wait 1.5", "axis Vertical 0");
        Assert.Equal(1, Ghouls());
    }

    [Fact]
    public void SpawnEnemy_brings_back_its_despawned_unit_and_after_a_load_a_spawner_whose_unit_died_stays_spent()
    {
        NewGame();
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0");
        SpawnEnemy spawner = Get<SpawnEnemy>("SpawnGhouls");
        AIEnemy ghoul = Get<AIEnemy>("Ghoul(Clone)");
        // Steps back a little so the walk below crosses the sphere's edge again after Despawn.
        Run("axis Vertical -1", "wait 0.5", "axis Vertical 0");
        ghoul.Despawn(); // what it does when the player is over 100 units away
        Assert.False(ghoul.gameObject.activeSelf);
        // Despawn parks the inactive object on the spawner's Respawn and clears spawned, so the
        // next trigger can reuse that object.
        Assert.Same(ghoul.gameObject, spawner.Respawn);
        Assert.False(spawner.spawned);
        Assert.DoesNotContain(ghoul.gameObject, Get<EnemyParty>("Godject").Enemies);

        // Re-entry reactivates the same object instead of making a new clone: Respawn is emptied,
        // spawned is set and the count stays 1.
        Run("axis Vertical -1", "wait 1", "axis Vertical 1", "wait 1.5", "axis Vertical 0");
        Assert.True(ghoul.gameObject.activeSelf);
        Assert.Null(spawner.Respawn);
        Assert.True(spawner.spawned);
        Assert.Equal(1, Ghouls());

        // Killed, saved and loaded: the reloaded spawner brings out nothing.
        ghoul.GetComponent<CombatStats>().ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);
        // Saves into slot 2 through the menu; the "Saved" status label shows that the save
        // finished.
        Run("click MenuButton", "click SaveButton", "wait 0.1", "set SavePanel/Slot2 true", "call SavePanel OnSave", "wait 0.5");
        Assert.Equal("Saved", Get<UILabel>("SaveStatus").text);
        // Loading builds new scene objects, so the spawner is fetched again and must be a
        // different instance.
        Run("click SaveButton", "click LoadButton", "wait 0.1", "set LoadPanel/Slot2 true", "call LoadPanel OnLoad", "wait 1", "click MenuButton");
        SpawnEnemy loaded = Get<SpawnEnemy>("SpawnGhouls");
        Assert.NotSame(spawner, loaded);
        // Both flags survive the load, and together they keep the spawner spent.
        Assert.True(loaded.spawned && loaded.GetSpawnedUnitIsDead());
        Assert.Null(loaded.Respawn);
        Run("axis Vertical -1", "wait 1", "axis Vertical 1", "wait 2", "axis Vertical 0");
        // After the load not even the dead ghoul's object exists, and the walk brings out none.
        Assert.Null(Obj("Ghoul(Clone)"));
    }

    [Fact]
    public void EnemyParty_counts_and_finds_only_living_active_enemies()
    {
        NewGame();
        EnemyParty party = Get<EnemyParty>("Godject");
        Assert.True(party.AllEnemiesDead()); // none
        AIEnemy near = Ghoul(new Vector3(0, 0, 10)), far = Ghoul(new Vector3(0, 0, 20));
        Run("wait 0.2"); // both wake: the player is within 25 units
        // The assertion also fixes the list order, near before far, and shows the list holds
        // GameObjects.
        Assert.Equal(new[] { near.gameObject, far.gameObject }, party.Enemies);
        Assert.False(party.AllEnemiesDead());
        Assert.Same(near.gameObject, party.FindNearestEnemy(Vector3.zero));

        // A dying enemy still listed is skipped.
        near.GetComponent<CombatStats>().ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);
        // Re-adding keeps a dead entry in the list, so the skip below comes from the health check
        // and not from removal.
        party.AddToEnemyList(near.gameObject);
        Assert.Same(far.gameObject, party.FindNearestEnemy(Vector3.zero));
        Assert.False(party.AllEnemiesDead());

        // So is an inactive (despawned) one; then none is left alive.
        far.gameObject.SetActive(false);
        Assert.Null(party.FindNearestEnemy(Vector3.zero));
        // With one dead and one inactive, AllEnemiesDead counts neither as alive.
        Assert.True(party.AllEnemiesDead());

        // Destroyed entries are dropped.
        Object.Destroy(near.gameObject);
        // Unity destroys an object at the end of the frame, so the wait comes before the list is
        // checked.
        Run("wait 0.1");
        Assert.True(party.AllEnemiesDead());
        // The inactive far ghoul stays listed; only the destroyed entry is dropped.
        Assert.Equal(new[] { far.gameObject }, party.Enemies);
    }

    [Fact]
    public void EnemyParty_AOEDamage_hits_living_enemies_strictly_within_range_as_magic_damage()
    {
        NewGame();
        EnemyParty party = Get<EnemyParty>("Godject");
        // Beyond 25 units from the player they sleep and stand still; listed as in combat.
        Vector3 centre = new Vector3(0, 0, 50);
        // With range 5 around centre, inside at 4.9 passes, edge at exactly 5 fails because the
        // test is strict, and dead at 0 is in range but dead.
        AIEnemy inside = Ghoul(centre + new Vector3(4.9f, 0, 0)), edge = Ghoul(centre + new Vector3(0, 0, 5)), dead = Ghoul(centre);
        Run("wait 0.2");
        CombatStats dying = dead.GetComponent<CombatStats>();
        dying.ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);
        foreach (AIEnemy e in new[] { inside, edge, dead }) party.AddToEnemyList(e.gameObject);
        // Recorded after the kill, so any later change could only come from AOEDamage.
        float deadHealth = dying.Health;
        CombatStats hit = inside.GetComponent<CombatStats>(), missed = edge.GetComponent<CombatStats>();
        float full = hit.Health;
        hit.currentMagicDefence = 0.3f; // a ward against magic only
        GameObject effect = Obj("PrefabHolder").GetComponent<PrefabHolderScript>().Purge;

        // A negative amount is damage: from full health F with magic defence 0.3, the hit ghoul
        // ends at F - 40 × 0.7 = F - 28.
        party.AOEDamage(-40, centre, 5, effect);
        Assert.Equal(full - 40 * (1 - hit.currentMagicDefence), hit.Health, 3);
        // A clone of the effect prefab is placed under each enemy that is hit, so its name marks
        // who was hit.
        Assert.NotNull(inside.transform.Find(effect.name + "(Clone)"));
        Assert.Equal(full, missed.Health);
        Assert.Null(edge.transform.Find(effect.name + "(Clone)"));
        // The dead ghoul is skipped as well: its health is unchanged and it gets no effect.
        Assert.Equal(deadHealth, dying.Health);
        Assert.Null(dead.transform.Find(effect.name + "(Clone)"));
    }

    [Fact]
    public void Knights_taunt_turns_enemies_within_5_on_it_for_3_seconds_and_a_second_taunt_restarts_the_time()
    {
        NewGame();
        Transform knight = Obj("Knight").transform;
        // At 4 and 6 units from the Knight the two ghouls fall on either side of the taunt radius
        // of 5.
        AIEnemy near = Ghoul(knight.position + new Vector3(0, 0, 4)), far = Ghoul(knight.position + new Vector3(0, 0, 6));
        Run("wait 0.2");
        // Kept so the test can show that the taunt leaves the far ghoul's target as it was.
        Transform farTarget = far.targetTransform;
        // The Special button on the Knight's party panel casts the taunt.
        Run("click Knight/HUD/PartyPanel/Special");
        Assert.Same(knight, near.targetTransform);
        Assert.Equal(3f, near.HasEffect(EFFECTS.TAUNT).Duration);
        Assert.Null(far.HasEffect(EFFECTS.TAUNT));
        Assert.Same(farTarget, far.targetTransform);
        // The taunt also plays a sound named Taunt.
        Assert.Contains(MasterAudio.played, p => p.name == "Taunt");

        // While taunted it keeps the taunter, whoever it would pick.
        Transform player = Obj("Player1").transform;
        // A new target request is ignored while the taunt lasts.
        near.SettargetTransform(player, false);
        Assert.Same(knight, near.targetTransform);

        // The taunt is cast again at 2 seconds into the first one; it replaces the old effect
        // instead of adding a second.
        Run("wait 2");
        Run("click Knight/HUD/PartyPanel/Special");
        Assert.Single(near.EffectList, e => e.effectType == EFFECTS.TAUNT);
        // Now at 4.8 seconds from the first cast, the first taunt would have ended at 3, so a
        // taunt still on proves the clock restarted; it must then end by 5.2, the new end being 5.
        Run("wait 2.8");
        Assert.NotNull(near.HasEffect(EFFECTS.TAUNT));
        Assert.True(RunUntil(() => near.HasEffect(EFFECTS.TAUNT) == null, 0.4f));
        // The end of the taunt is logged with the enemy's name.
        Assert.Contains("Taunt End " + near.name, Output.ToString());
        near.SettargetTransform(player, false);
        // Once the taunt is over, target requests work again.
        Assert.Same(player, near.targetTransform);
    }

    [Fact]
    public void A_HUD_button_click_is_not_also_an_attack_click()
    {
        NewGame();
        // Walks until the spawner's ghoul is out, then points the cursor at it.
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0", "wait 0.5", "point Ghoul(Clone)");
        Animator player = Get<Animator>("Player1");
        Run("click Ghoul(Clone)/HUD/EnemyPanel/TankIt");
        // The HUD click sets LeftButtonHandled, and the next press uses up that flag instead of
        // attacking.
        Assert.True(GameEventHandler.GE.LeftButtonHandled);
        // This press is swallowed: the flag clears, nothing about the party is logged, no melee
        // starts and no target is set.
        string pressed = Run("key Mouse0");
        Assert.False(GameEventHandler.GE.LeftButtonHandled);
        Assert.DoesNotContain("Number is currently", pressed);
        Assert.False(player.GetBool("MeleeAttack"));
        Assert.Null(player.GetComponent<ThirdPersonControllercs>().targetTransform);

        // The release ends the ignoring: the next press sends the party at the enemy under the cursor.
        Assert.Contains("Number is currently: 1", Run("key Mouse0"));
        Assert.Same(Obj("Ghoul(Clone)").transform, player.GetComponent<ThirdPersonControllercs>().targetTransform);
    }

    [Fact]
    public void In_a_sub_level_the_player_gets_off_and_cannot_mount_until_back_in_the_main_area()
    {
        NewGame();
        LevelSettings level = Get<LevelSettings>("LevelSettings");
        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        // The entrance is a new empty object at (100, 0, 100), and EnterRoom(1) below puts the
        // player on it.
        Transform dungeon = new GameObject("Dungeon").transform;
        dungeon.position = new Vector3(100, 0, 100);
        level.subLevelEntrances.Add(dungeon);

        // Entering the room dismounts the player and moves the player to the entrance.
        level.EnterRoom(1);
        Assert.False(player.mounted);
        Assert.Equal(dungeon.position, player.transform.position);
        // The Knight comes along and lands within 5.7 units of the entrance, measured with Flat.
        Assert.InRange(Flat(Obj("Knight").transform.position, dungeon.position), 0f, 5.7f);
        // Pressing M is refused, and the help box says why.
        Run("key M");
        Assert.False(player.mounted);
        Assert.Equal("Can't mount unit in here!", Get<UILabel>("HelpBox").text);

        // Room 0 returns the player to StartPosition, where mounting works again.
        level.EnterRoom(0);
        Assert.Equal(Obj("StartPosition").transform.position, player.transform.position);
        Run("key M");
        Assert.True(player.mounted);
    }

    [Fact]
    public void The_portal_is_shut_while_its_guardian_lives_and_opens_only_for_Player1()
    {
        NewGame();
        CombatStats guardian = Get<CombatStats>("PortalGuardian");
        guardian.transform.position = new Vector3(40, 0, 60); // out of the way
        Transform player = Obj("Player1").transform, knight = Obj("Knight").transform, portal = Obj("Portal").transform;

        // Through the shut portal and back.
        Run("axis Horizontal 1", "wait 7.5", "axis Horizontal 0", "wait 1");
        Assert.True(player.position.x > portal.position.x + 3.6f);
        Run("axis Horizontal -1", "wait 4", "axis Horizontal 0", "wait 1");
        Assert.True(player.position.x < portal.position.x - 3.6f);
        // After crossing both ways it is still level 1, with no load in progress.
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(SaveLoadManager.LOADTYPES.NOTLOADING, SaveLoadManager.SLManager.LoadStatus);

        guardian.ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);
        // Killing the guardian enables the portal's NewLevelTrigger.
        Assert.True(portal.GetComponent<NewLevelTrigger>().enabled);
        // Open now: the Knight (3 ahead) goes in first and nothing happens until Player1 does.
        Run("axis Horizontal 1");
        bool knightFirst = false;
        // Waits up to 4 seconds for level 2. At each step it notes whether, still in level 1, the
        // Knight was within 3 units of the portal while the player was over 3.6 away.
        Assert.True(RunUntil(() => Application.loadedLevel == 2, 4, () =>
            knightFirst |= Application.loadedLevel == 1 && Flat(knight.position, portal.position) < 3 && Flat(player.position, portal.position) > 3.6f));
        Assert.True(knightFirst);
        // GameEventHandler reports the same loaded level.
        Assert.Equal(2, GameEventHandler.GE.LoadedLevel);
    }

    [Fact]
    public void A_weakening_bolt_hits_its_target_with_three_quarters_magic_damage_and_a_slow()
    {
        NewGame();
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0");
        CombatStats ghoul = Get<CombatStats>("Ghoul(Clone)"), player = Get<CombatStats>("Player1");
        // Pool is the stack's total health: all units but the front one at MaxHealth, plus the
        // front one's Health, so damage that crosses units still shows.
        float Pool() => (ghoul.units - 1) * ghoul.MaxHealth + ghoul.Health;
        // Weaken on the ghoul's panel fires a SlowBolt.
        Run("click Ghoul(Clone)/HUD/EnemyPanel/Weaken");
        Assert.True(RunUntil(() => Obj("SlowBolt(Clone)"), 1));
        float before = Pool();
        // While the bolt exists, before is sampled again at every step, so it holds the pool just
        // before the hit.
        Assert.True(RunUntil(() => !Obj("SlowBolt(Clone)"), 3, () => { if (Obj("SlowBolt(Clone)")) before = Pool(); }));
        // The raw damage is three quarters of the player's stack magic: 10 units at 4 each would
        // give 0.75 × 40 = 30, which the ghoul's magic defence then reduces.
        float bolt = 0.75f * player.units * player.magicDamgePerUnit;
        Assert.Equal(before - bolt * (1 - ghoul.currentMagicDefence), Pool(), 2);
        EffectSlow slow = (EffectSlow)ghoul.ai.HasEffect(EFFECTS.SLOW);
        Assert.Equal(0.5f, slow.currentSlow);
        // Time passes between the hit and this check, so the duration may be a little under 5
        // seconds.
        Assert.InRange(slow.Duration, 4.5f, 5f);
    }

    [Fact]
    public void An_explosion_hurts_each_party_member_by_its_damage_falling_off_with_distance()
    {
        NewGame();
        CombatStats knight = Get<CombatStats>("Knight"), player = Get<CombatStats>("Player1"), steed = Get<CombatStats>("ogreMount");
        Vector3 at = knight.transform.position + new Vector3(0, 0, 2); // Knight 2 away, the player 4.5 away
        float playerDist = (player.transform.position - at).magnitude;
        float knightHealth = knight.Health, playerHealth = player.Health, steedHealth = steed.Health;
        // One effect deals 20 damage and a slow deals none, so the slow can be checked without it
        // changing health.
        var effects = new System.Collections.Generic.List<EffectBase> { new EffectBase { Damage = 20 }, new EffectSlow { Damage = 0 } };

        // With range 7 and the Knight 2 away, the Knight takes 20 × (1 - 2/7) ≈ 14.29 before magic
        // defence.
        Get<Party>("Godject").ExplodeInRadius(effects, 7, at);
        Assert.Equal(knightHealth - 20 * (1 - 2f / 7) * (1 - knight.currentMagicDefence), knight.Health, 3);
        Assert.NotNull(knight.tpc.HasEffect(EFFECTS.SLOW));
        // The mounted player keeps 1 / (steed units + 1) of its share.
        float share = 20 * (1 - playerDist / 7) / (steed.units + 1);
        Assert.Equal(playerHealth - share * (1 - player.currentMagicDefence), player.Health, 3);
        Assert.Equal(steedHealth - share * steed.units * (1 - steed.currentMagicDefence), steed.Health, 3);

        // Beyond the range nothing happens.
        Get<Party>("Godject").ExplodeInRadius(effects, 1.9f, at);
        // The Knight is 2 away, outside range 1.9, so its health is still what the first explosion
        // left.
        Assert.Equal(knightHealth - 20 * (1 - 2f / 7) * (1 - knight.currentMagicDefence), knight.Health, 3);
    }
}
