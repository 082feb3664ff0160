using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared by the world tests: a fixed random seed (patrols, loot and summons roll dice, so a run is
/// repeatable) and small helpers to step frames and measure the map.
/// </summary>
public abstract class WorldTest : GameTest
{
    protected WorldTest() { UnityEngine.Random.seed = 1; }

    protected static GameObject Obj(string name) => GameObject.Find(name);

    /// <summary>Distance on the ground (x, z).</summary>
    protected static float Flat(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));

    /// <summary>Runs single frames (1/30 s) until done holds or maxSeconds passed; true when done.</summary>
    protected bool RunUntil(Func<bool> done, float maxSeconds, Action eachFrame = null)
    {
        for (int frame = 0; frame < maxSeconds * 30; frame++)
        {
            if (done()) return true;
            Run("wait 0.03");
            eachFrame?.Invoke();
        }
        return done();
    }

    protected int Count(string text) => Output.ToString().Split('\n').Count(l => l.Contains(text));

    /// <summary>No script threw while playing (the host prints an exception and goes on).</summary>
    protected void NoScriptErrors() => Assert.DoesNotContain("exception in '", Output.ToString());
}

/// <summary>
/// Moving, fighting and the world in the example's level, played with typed
/// lines from New Game (Normal unless said otherwise). Map: the player starts mounted on ogreMount at
/// StartPosition (0,0,0) looking along +z; Knight (3,0,-2); ghouls spawn at (0,0,15), the
/// Necromancer at (0,0,60), the Cyclops at (-50,0,0); Portal (40,0,0) with its guardian at
/// (40,0,5); the pit at (-20,0,-20); the distance spawner at (0,0,-25).
/// </summary>
public class WorldJobTests : WorldTest
{
    [Fact]
    public void axes_move_the_mounted_party_M_dismounts_Jump_jumps_right_mouse_orbits_M_mounts()
    {
        NewGame();
        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        Transform ogre = Obj("ogreMount").transform, knight = Obj("Knight").transform;
        Assert.True(player.mounted);
        Assert.Same(ogre.gameObject, player.Steed);
        float knightZ = knight.position.z;

        // The steed carries its rider along the camera's view (+z), about 6 units a second; the Knight keeps up.
        Run("axis Vertical 1", "wait 1", "axis Vertical 0");
        Assert.InRange(ogre.position.z, 4.5f, 6.5f);
        Assert.Equal(ogre.position.z, player.transform.position.z, 3);
        Assert.Equal(ogre.Find("MountPoint").position, player.transform.position);
        Assert.InRange(knight.position.z - knightZ, 4.5f, 6.5f);

        Run("key M", "wait 1");
        Assert.False(player.mounted);
        Assert.Null(player.Steed);
        Assert.Null(player.transform.parent);
        float ground = player.transform.position.y;
        Assert.InRange(ground, -0.2f, 0.2f);
        Run("key Jump");
        Assert.True(player.transform.position.y > ground + 0.2f, "no jump: y " + player.transform.position.y);
        Run("wait 1");
        Assert.Equal(ground, player.transform.position.y, 2);

        // Mouse X turns the camera round its target only while the right button is held: 12 degrees a
        // frame at distance 5, so half a turn in 15 frames, to the other side at the same distance.
        Transform cam = Camera.main.transform, target = cam.GetComponent<MouseOrbitImproved>().target;
        Vector3 behind = cam.position - target.position;
        Run("axis \"Mouse X\" 1", "wait 0.2");
        Assert.Equal(behind, cam.position - target.position);
        Run("hold Mouse1", "wait 0.5", "release Mouse1", "axis \"Mouse X\" 0", "wait 0.1");
        Vector3 orbit = cam.position - target.position;
        Assert.Equal(behind.magnitude, orbit.magnitude, 2);
        Assert.Equal(behind.y, orbit.y, 2);
        Assert.Equal(-behind.z, orbit.z, 1);

        Run("key M");
        Assert.True(player.mounted);
        Assert.Same(ogre.gameObject, player.Steed);
        Assert.Equal(ogre.Find("MountPoint").position, player.transform.position);
        NoScriptErrors();
    }

    [Fact]
    public void a_left_click_swings_and_holding_it_over_an_enemy_makes_the_party_attack_it()
    {
        NewGame();
        Animator playerAnim = Get<Animator>("Player1"), knightAnim = Get<Animator>("Knight");
        Run("key Mouse0");
        Assert.True(playerAnim.GetBool("MeleeAttack"));
        Assert.True(knightAnim.GetBool("MeleeAttack"));
        Run("wait 0.5");
        Assert.False(playerAnim.GetBool("MeleeAttack"));

        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0");
        CombatStats ghoul = Get<CombatStats>("Ghoul(Clone)");
        CombatStats player = Get<CombatStats>("Player1"), knight = Get<CombatStats>("Knight"), steed = Get<CombatStats>("ogreMount");
        float partyHealth = player.Health + knight.Health + steed.Health, sword = knight.totalPhysicalDamage;
        int gold = Inventory.Inv.Gold;
        string fight = Run("point Ghoul(Clone)", "hold Mouse0", "wait 0.2");
        Assert.Contains("Number is currently: 1", fight);
        Assert.Same(ghoul.transform, player.tpc.targetTransform);
        Assert.Same(ghoul.transform, knight.tpc.targetTransform);
        fight += Run("wait 4.8", "release Mouse0");

        // The player's fireball and the Knight's sword both land; the ghoul dies and pays.
        Assert.Contains("HUDText Ghoul(Clone): -" + player.totalMagicDamage, fight);
        Assert.Contains("HUDText Ghoul(Clone): -" + sword, fight);
        Assert.Equal(0, ghoul.units);
        Assert.True(ghoul.ai.Dying);
        Assert.True(Inventory.Inv.Gold > gold);
        // The ghoul, a melee unit with no projectile, hit back.
        Assert.True(player.Health + knight.Health + steed.Health < partyHealth);
        NoScriptErrors();
    }

    [Fact]
    public void the_Necromancer_patrols_wakes_within_25_casts_summons_and_despawns_far_away()
    {
        NewGame();
        // Right of the ghouls' spawner, then forward into the Necromancer's (radius 30 round (0,0,60)).
        Run("axis Horizontal 1", "wait 2", "axis Horizontal 0", "axis Vertical 1", "wait 5.5", "axis Vertical 0");
        SpawnEnemy spawner = Get<SpawnEnemy>("SpawnNecromancer");
        AIEnemy necro = Get<AIEnemy>("Necromancer(Clone)");
        CombatStats necroStats = necro.GetComponent<CombatStats>();
        Transform player = Obj("Player1").transform;
        EnemyParty enemies = Get<EnemyParty>("Godject");
        Assert.True(spawner.spawned);
        Assert.Same(spawner, necro.spawnEnemy);
        Assert.Equal(2, necroStats.questNo);
        Assert.Equal(6, necro.MoveToPoints.Count);
        Assert.All(necro.MoveToPoints, p => Assert.InRange(Flat(p, spawner.transform.position), 0f, 15f * 1.415f));

        // Walking on: it patrols round its spawner, asleep while beyond 25 units, and wakes within them.
        Vector3 spawnedAt = necro.transform.position;
        bool moved = false;
        Run("axis Vertical 1");
        bool awake = RunUntil(() => enemies.Enemies.Contains(necro.gameObject), 8, () =>
        {
            float d = Vector3.Distance(necro.transform.position, player.position);
            moved |= Flat(necro.transform.position, spawnedAt) > 1;
            if (!enemies.Enemies.Contains(necro.gameObject)) Assert.True(d > 24, "asleep at " + d);
            else Assert.True(d < 26, "woke at " + d);
            Assert.InRange(Flat(necro.transform.position, spawner.transform.position), 0f, 22f);
        });
        Run("axis Vertical 0");
        Assert.True(awake);
        Assert.True(moved);
        Assert.True(player.GetComponent<ThirdPersonControllercs>().GetInCombat());
        Assert.True(necroStats.HUDPanel.activeSelf);

        // It chases, summons a GolemMinion and shoots DarkBolts worth units * magic (split with the
        // steed when they hit the mounted player).
        float bolt = necroStats.units * necroStats.magicDamgePerUnit;
        string[] hits = { "HUDText ogreMount: -" + bolt / 2, "HUDText Knight: -" + bolt };
        float start = Flat(necro.transform.position, player.position), nearest = start;
        int from = Output.GetStringBuilder().Length;
        Assert.True(RunUntil(() => Obj("GolemMinion") && hits.Any(Output.ToString().Substring(from).Contains), 20,
            () => nearest = Math.Min(nearest, Flat(necro.transform.position, player.position))));
        CombatStats golem = Get<CombatStats>("GolemMinion");
        Assert.Same(necro.gameObject, golem.Summoner);
        Assert.Contains(golem.gameObject, necro.SummonedCreatures);
        Assert.True(nearest < start - 2, "never nearer than " + nearest + " from " + start);

        // Walking far away (more than 100 units): it goes back to its spawner, inactive, to be brought out again.
        Run("axis Vertical -1");
        float apart = 0;
        Assert.True(RunUntil(() => !necro.gameObject.activeSelf, 60, () => { if (necro.gameObject.activeSelf) apart = Vector3.Distance(necro.transform.position, player.position); }));
        Run("axis Vertical 0");
        Assert.True(apart > 99, "despawned at " + apart);
        Assert.Equal(spawner.transform.position, necro.transform.position);
        Assert.Same(necro.gameObject, spawner.Respawn);
        Assert.False(spawner.spawned);
        Assert.DoesNotContain(necro.gameObject, enemies.Enemies);
        NoScriptErrors();
    }

    [Fact]
    public void a_kill_on_Casual_drops_stacks_pays_double_levels_up_and_ends_combat()
    {
        NewGame("OnCasual");
        CombatStats player = Get<CombatStats>("Player1");
        player.AddExperience(365); // one ghoul short of level 2
        int gold = Inventory.Inv.Gold;
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0", "point Ghoul(Clone)", "hold Mouse0");
        CombatStats ghoul = Get<CombatStats>("Ghoul(Clone)");
        EnemyParty enemies = Get<EnemyParty>("Godject");
        string shown = ghoul.UnitsLabel.text;
        bool inCombat = false;
        Assert.True(RunUntil(() => ghoul.units == 0, 8, () =>
        {
            inCombat |= player.tpc.GetInCombat() && enemies.Enemies.Contains(ghoul.gameObject);
            if (ghoul.UnitsLabel.text != shown.Substring(shown.Length - 1)) shown += ghoul.UnitsLabel.text;
        }));
        Run("release Mouse0", "wait 0.1");
        // One unit at a time: 3, 2, 1, 0.
        Assert.Equal("3210", shown);
        Assert.True(inCombat);
        Assert.Empty(enemies.Enemies);
        Assert.False(player.tpc.GetInCombat());
        Assert.False(Get<ThirdPersonControllercs>("Knight").GetInCombat());

        // Each roll is in [worth/12, worth/4) of the stack; Casual divides by 0.5; experience is halved first.
        float worth = ghoul.OriginalUnits * ghoul.leadershipPerUnit;
        int paid = Inventory.Inv.Gold - gold;
        int exp = (int)player.experience - 365;
        Assert.Contains("HUDText Ghoul(Clone): Gold +" + paid, Output.ToString());
        Assert.Contains("HUDText Ghoul(Clone): Exp +" + exp, Output.ToString());
        Assert.Equal(0, paid % 2);
        Assert.InRange(paid, 2 * (int)(worth / 12), 2 * ((int)(worth / 4) - 1));
        Assert.InRange(exp, 2 * ((int)(worth / 12) / 2), 2 * (((int)(worth / 4) - 1) / 2));
        Assert.Equal(2, player.charLevel);
        Assert.Contains(MasterAudio.played, p => p.name == "LevelUp");
        Assert.StartsWith("Level 2", Inventory.Inv.CharacterSheet.text);
        NoScriptErrors();
    }

    [Fact]
    public void Knight_tanks_alone_catches_up_from_far_behind_is_resurrected_and_comes_to_the_player()
    {
        NewGame();
        Run("axis Vertical 1", "wait 1.6", "axis Vertical 0");
        CombatStats ghoul = Get<CombatStats>("Ghoul(Clone)");
        ThirdPersonControllercs knight = Get<ThirdPersonControllercs>("Knight");
        CombatStats knightStats = knight.GetComponent<CombatStats>(), player = Get<CombatStats>("Player1");
        int from = Output.GetStringBuilder().Length;
        Run("click Ghoul(Clone)/HUD/EnemyPanel/TankIt");
        Assert.True(knight.Tanking);
        Assert.Same(ghoul.transform, knight.targetTransform);

        // The player walks off; the Knight stays and kills the ghoul alone, hitting for 10 a unit it has.
        Run("wait 0.5", "axis Vertical -1");
        Assert.True(RunUntil(() => !ghoul.isAlive(), 12));
        var hits = Output.ToString().Substring(from).Split('\n').Where(l => l.StartsWith("HUDText Ghoul(Clone): -"))
            .Select(l => int.Parse(l.Substring(24).Trim())).ToList();
        Assert.NotEmpty(hits);
        Assert.All(hits, h => Assert.True(h % (int)knightStats.meleeDamage == 0 && h <= 3 * knightStats.meleeDamage, "hit " + h));
        Assert.False(knight.Tanking);

        // Left behind, it runs after the player (10 a second, faster than the player's 6) and catches
        // up (to 20 units: the tank is still flagged in combat, Party.SetInCombat skips tanks).
        float gap = Flat(knight.transform.position, player.transform.position);
        Assert.True(gap > 20, "gap " + gap);
        Run("wait 1", "axis Vertical 0", "wait 2");
        Assert.True(Flat(knight.transform.position, player.transform.position) <= 20);

        // Resurrect: 70% of the player's magic brings back lost units first (one per MaxHealth),
        // the remainder heals the top unit.
        int units = knightStats.units;
        float health = knightStats.Health, power = 0.7f * player.totalMagicDamage;
        Assert.True(units < knightStats.OriginalUnits, "the Knight lost no unit");
        string res = Run("call Godject Resurrect");
        int back = Math.Min(knightStats.OriginalUnits - units, (int)(power / knightStats.MaxHealth));
        Assert.Equal(units + back, knightStats.units);
        Assert.Equal(Math.Min(knightStats.MaxHealth, health + power % knightStats.MaxHealth), knightStats.Health, 2);
        Assert.Contains("HUDText Knight: +" + Math.Round(power % knightStats.MaxHealth), res);

        Run("axis Horizontal 1", "wait 1", "axis Horizontal 0", "wait 0.5");
        Run("call Godject ComeToMe");
        Vector3 p = player.transform.position, k = knight.transform.position;
        Assert.InRange(k.x - p.x, -4f, 4f);
        Assert.InRange(k.z - p.z, -4f, 4f);
        Assert.Equal(p.y + 1, k.y, 3);
        NoScriptErrors();
    }

    [Fact]
    public void clicking_a_party_member_shows_its_selector_and_clicking_again_hides_it()
    {
        NewGame();
        GameObject knightSelector = Obj("Knight").transform.Find("Selector(Clone)").gameObject;
        GameObject playerSelector = Obj("Player1").transform.Find("Selector(Clone)").gameObject;
        Assert.False(knightSelector.activeSelf);
        Run("click Knight");
        Assert.True(knightSelector.activeSelf);
        Run("click Knight");
        Assert.False(knightSelector.activeSelf);
        // One selection at a time.
        Run("click Knight", "click Player1");
        Assert.False(knightSelector.activeSelf);
        Assert.True(playerSelector.activeSelf);
        // A click on an enemy selects nothing, so it does not swallow the next attack press.
        Run("wait 0.1", "click PortalGuardian");
        Assert.False(GameEventHandler.GE.LeftButtonHandled);
        NoScriptErrors();
    }

    [Fact]
    public void the_Cyclops_breathes_on_the_party_and_the_players_death_restarts_the_level_at_StartPosition()
    {
        NewGame();
        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        GameObject spawner = Obj("SpawnCyclops");
        Run("axis Horizontal -1", "wait 6.5", "axis Horizontal 0");
        GameObject cyclops = Obj("Cyclops(Clone)");
        Assert.NotNull(cyclops);
        Assert.True(RunUntil(() => !player.isAlive(), 60));
        Assert.Contains("MasterAudio plays BreathAttack", Output.ToString());
        Assert.False(player.mounted);

        // Ten seconds of dying, then the level loads again and the player stands at StartPosition.
        Assert.True(RunUntil(() => !spawner, 12));
        Run("wait 0.5");
        Assert.Equal(1, Application.loadedLevel);
        Assert.True(Time.timeSinceLevelLoad < 1);
        Assert.Equal(0, Flat(Obj("StartPosition").transform.position, player.transform.position), 3);
        Assert.InRange(player.transform.position.y, -0.2f, 0.2f);
        CombatStats stats = player.GetComponent<CombatStats>();
        Assert.True(player.isAlive());
        Assert.Equal(1, stats.units);
        Assert.True(stats.Health > 0);
        Assert.False(player.GetInCombat());
        Assert.Empty(Get<EnemyParty>("Godject").Enemies);
        Assert.False(cyclops);
        NoScriptErrors();
    }

    [Fact]
    public void the_fall_catcher_puts_what_falls_in_back_at_StartPosition()
    {
        NewGame();
        Transform ogre = Obj("ogreMount").transform, player = Obj("Player1").transform;
        Vector3 pit = Obj("FallCatcher").transform.position, start = Obj("StartPosition").transform.position;
        Run("axis Horizontal -1", "wait 3.3", "axis Horizontal 0", "axis Vertical -1");
        Vector3 before = ogre.position;
        Assert.True(RunUntil(() => ogre.position == start, 5, () => { if (ogre.position != start) before = ogre.position; }));
        Run("axis Vertical 0");
        // It was at the pit the frame before, and its rider came along.
        Assert.InRange(Flat(before, pit), 0f, 4f);
        Assert.Equal(ogre.Find("MountPoint").position, player.position);
        NoScriptErrors();
    }

    [Fact]
    public void the_distance_spawners_HUD_shows_only_while_Player1_is_inside()
    {
        NewGame();
        Transform spawner = Obj("DistanceSpawner").transform, player = Obj("Player1").transform, knight = Obj("Knight").transform;
        GameObject panel = spawner.GetComponent<CombatStats>().HUDPanel;
        Assert.False(panel.activeSelf);
        // Walking back (-z), the Knight (3 right, 2 behind) reaches the sphere (radius 8) first.
        bool knightAlone = false;
        Run("axis Vertical -1");
        Assert.True(RunUntil(() => panel.activeSelf, 6, () => knightAlone |= !panel.activeSelf && Flat(knight.position, spawner.position) < 8));
        Assert.True(knightAlone);
        Assert.InRange(Flat(player.position, spawner.position), 7.5f, 8.6f);
        Assert.True(RunUntil(() => !panel.activeSelf, 6));
        Run("axis Vertical 0");
        Assert.InRange(Flat(player.position, spawner.position), 7.5f, 8.6f);
        Assert.True(player.position.z < spawner.position.z);
        NoScriptErrors();
    }

    [Fact]
    public void the_delayed_sound_plays_once_three_seconds_after_the_level_starts()
    {
        NewGame();
        const string sound = "AudioSource.Play: DelayedSound";
        Assert.True(RunUntil(() => Output.ToString().Contains(sound), 5));
        Assert.InRange(Time.timeSinceLevelLoad, 2.99f, 3.1f);
        Run("wait 4");
        Assert.Equal(1, Count(sound));
        NoScriptErrors();
    }

    [Fact]
    public void the_guardians_death_opens_the_portal_to_level_2_and_the_Leviathon_ends_the_game()
    {
        NewGame();
        NewLevelTrigger portal = Obj("Portal").GetComponent<NewLevelTrigger>();
        Assert.False(portal.enabled);
        Run("axis Horizontal 1", "wait 2.4", "axis Horizontal 0", "point PortalGuardian", "hold Mouse0", "wait 6", "release Mouse0");
        Assert.Equal(0, Get<CombatStats>("PortalGuardian").units);
        Assert.Equal("Guardian down! Portal opened.", Get<UILabel>("HelpBox").text);
        Assert.True(portal.enabled);

        Run("axis Horizontal 1");
        Assert.True(RunUntil(() => Application.loadedLevel == 2, 8));
        Run("axis Horizontal 0", "wait 0.5");
        Transform player = Obj("Player1").transform;
        Vector3 start = Obj("StartPosition").transform.position;
        Assert.InRange(Flat(player.position, start), 0f, 1.5f);
        Assert.InRange(Flat(Obj("Knight").transform.position, start), 0f, 7f);
        Assert.Equal(2, GameEventHandler.GE.LoadedLevel);
        Assert.Null(Obj("PortalGuardian"));

        // The last quest: the Leviathon's death completes it, and the ending opens five seconds later.
        Run("axis Vertical 1", "wait 2", "axis Vertical 0");
        CombatStats leviathon = Get<CombatStats>("Leviathon(Clone)");
        Assert.Equal(26, leviathon.questNo);
        leviathon.ChangeHealth(-1000000, DAMAGETYPE.PHYSICAL);
        Assert.True(QuestManager.qm.Quests[26].completed);
        Assert.StartsWith("Destroy the Leviathon Complete!", Get<UILabel>("HelpBox").text);
        Run("wait 4.8");
        Assert.Null(Obj("InfoScreen"));
        Run("wait 0.4");
        Assert.Equal(QuestManager.qm.Info[0], Get<UILabel>("InfoLabel").text);
        NoScriptErrors();
    }
}
