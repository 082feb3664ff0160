using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scenes 1 (the game level) and 2 (the level behind the portal): the world, built in code as the
/// editor would have saved it, then the level's UI (BuildLevelUi, Scenes.LevelUi.cs). Art and
/// effects are empty placeholder objects. Objects the game keeps across loads (Godject, the
/// SaveLoadManager, the camera rig, Player1 and its party) are built on the first load only: a later
/// copy would destroy itself anyway. The world prefabs are built once too, on the first build that
/// needs them (the engine keeps prefabs across loads).
///
/// Scene 1 map (the player starts mounted on ogreMount at StartPosition (0,0,0), looking along +z;
/// the axes move the whole party along the camera's view, about 6 units a second):
///   Knight (3,0,-2) party member; QuestGiver (-5,0,5) with QuestButton; Chest (5,0,5); Shop (-5,0,-5);
///   SpawnGhouls (0,0,15) r 8, melee Ghouls; SpawnNecromancer (0,0,60) r 30, caster that shoots and
///   summons GolemMinion, quest 2; SpawnCyclops (-50,0,0) r 12, strong melee with a breath; Portal (40,0,0) with
///   PortalGuardian (40,0,5); FallCatcher pit (-20,0,-20) r 3; DistanceSpawner (0,0,-25) r 8;
///   DelayedSound (plays 3 s after the start); MinimapCamera (0,80,0).
/// Scene 2: StartPosition (0,0,0); SpawnLeviathon (0,0,20) r 10, the last quest (26).
/// </summary>
static partial class Scenes
{
    /// <summary>World objects of the current build and world prefabs of all builds, by name.</summary>
    static readonly Dictionary<string, GameObject> WScene = new Dictionary<string, GameObject>();
    static readonly Dictionary<string, GameObject> WPre = new Dictionary<string, GameObject>();
    /// <summary>Prefabs a load can instantiate (SaveLoadManager.prefabs).</summary>
    static readonly List<GameObject> WSaved = new List<GameObject>();

    /// <summary>The world object of this build with that name, else the kept one (GameObject.Find).</summary>
    static GameObject World(string name)
    {
        return WScene.TryGetValue(name, out GameObject go) && go ? go : GameObject.Find(name);
    }

    /// <summary>The world prefab with that name, or null.</summary>
    static GameObject WorldPrefab(string name)
    {
        return WPre.TryGetValue(name, out GameObject go) ? go : null;
    }

    /// <summary>What both levels start with: the prefabs once, the managers, and the party unless it was kept.</summary>
    static void WStart()
    {
        bool partyKept = WBegin();
        if (WPre.Count == 0) WUnitPrefabs();
        WManagers();
        if (!partyKept)
        {
            WPlayer();
            WPartyMember("Knight", new Vector3(3, 0, -2));
        }
    }

    static void BuildLevel()
    {
        WStart();
        // The level's mount (kept once made, like every unit). It is no party member: it carries
        // its rider and does not follow (a follower steed would teleport to its own rider while a
        // level change lifts the rider).
        if (!GameObject.Find("ogreMount")) WScenePut(WPartyUnit("ogreMount"), Vector3.zero);
        WTwin(() => WSpawner("SpawnGhouls", "Ghoul", 8, -1), new Vector3(0, 0, 15));
        WTwin(() => WSpawner("SpawnNecromancer", "Necromancer", 30, 2), new Vector3(0, 0, 60));
        WTwin(() => WSpawner("SpawnCyclops", "Cyclops", 12, -1), new Vector3(-50, 0, 0));
        WChests();

        GameObject giver = WMake("QuestGiver", null, new Vector3(-5, 0, 5));
        NewQuest quest = WMake("QuestButton", giver, new Vector3(0, 2.5f, 0)).AddComponent<NewQuest>();
        quest.questNumber = 1; // shows quest 1 and completes quest 0 (talk to the giver)
        quest.gameObject.AddComponent<UILabel>().text = "!";

        GameObject portal = WTrigger("Portal", new Vector3(40, 0, 0), 3);
        NewLevelTrigger trigger = portal.AddComponent<NewLevelTrigger>();
        trigger.levelToLoad = 2;
        trigger.enabled = false;
        GameObject guardian = WScenePut(WUnit("PortalGuardian", true, CREATURETYPE.KNIGHT, CLASS.COMMONER, 150, 12, 0, 2), new Vector3(40, 0, 5));
        guardian.GetComponent<CombatStats>().levelTrigger = trigger;

        WTrigger("FallCatcher", new Vector3(-20, 0, -20), 3).AddComponent<CatchFallThroughTerrain>();
        GameObject distance = WStats(WTrigger("DistanceSpawner", new Vector3(0, 0, -25), 8), CREATURETYPE.GOLEM, CLASS.COMMONER, 100, 0, 0, 1);
        distance.AddComponent<DistanceSpawner>();
        WHud(distance);

        GameObject sound = WMake("DelayedSound", null, new Vector3(2, 0, -2));
        sound.AddComponent<AudioSource>();
        sound.AddComponent<PlaySoundinTime>();

        GameObject minimap = WMake("MinimapCamera", null, new Vector3(0, 80, 0));
        minimap.transform.rotation = Quaternion.Euler(90, 0, 0);
        minimap.AddComponent<Camera>();

        WFinish();
    }

    static void BuildPortalLevel()
    {
        WStart();
        // The last quest: its kill opens the ending.
        WTwin(() => WSpawner("SpawnLeviathon", "Leviathon", 10, 26), new Vector3(0, 0, 20));
        WFinish();
    }

    /// <summary>Starts a build; true when Player1 and its party were kept from the previous load.</summary>
    static bool WBegin()
    {
        WScene.Clear();
        if (WPre.Values.Any(p => !p))
        {
            // An engine reset (a program start in the tests) destroyed the prefabs of earlier builds.
            WPre.Clear();
            WSaved.Clear();
        }
        return ThirdPersonControllercs.tpcPlayer;
    }

    /// <summary>
    /// Godject, PrefabHolder, SaveLoadManager, LevelSettings, StartPosition and the camera rig (the
    /// kept ones are not built again).
    /// </summary>
    static void WManagers()
    {
        GameObject start = WMake("StartPosition", null, Vector3.zero);

        GameObject holder = WMake("PrefabHolder", null, Vector3.zero);
        PrefabHolderScript prefabs = holder.AddComponent<PrefabHolderScript>();
        prefabs.Selector = WEffect("Selector");
        prefabs.ShieldBreak = WEffect("ShieldBreak");
        prefabs.Purge = WEffect("Purge");
        prefabs.GenericSpawn = WorldPrefab("GenericSpawn") ?? WSaveTwin(WSpawner("GenericSpawn", null, 8, -1));

        LevelSettings settings = WMake("LevelSettings", null, Vector3.zero).AddComponent<LevelSettings>();
        settings.subLevelEntrances.Add(start.transform);
        // An optional feature shown from graphics quality 3 up.
        settings.features.Add(new LevelSettings.QualityFeature { feature = WMake("Grass", null, Vector3.zero), minQuality = 3 });

        if (!Party.party)
        {
            GameObject god = WMake("Godject", null, Vector3.zero);
            Party party = god.AddComponent<Party>();
            god.AddComponent<EnemyParty>();
            god.AddComponent<SelectionManager>();
            god.AddComponent<GameEventHandler>();
            god.AddComponent<MouseSelection>().party = party;
            QuestManager qm = god.AddComponent<QuestManager>();
            qm.Quests = Enumerable.Range(0, 30).Select(i => new QuestManager.Quest("")).ToArray();
        }
        if (!SaveLoadManager.SLManager)
        {
            WMake("SaveLoadManager", null, Vector3.zero).AddComponent<SaveLoadManager>();
        }
    }

    /// <summary>Player1 with its camera rig (tag MainCamera, MouseOrbitImproved on CamPos).</summary>
    static void WPlayer()
    {
        GameObject player = WScenePut(WUnit("Player1", false, CREATURETYPE.WITCH, CLASS.WIZARD, 200, 12, 60, 1), Vector3.zero);
        CombatStats stats = player.GetComponent<CombatStats>();
        stats.Summon = new[] { WPre["GOLEM_mecanim"] };
        stats.SummoningLeadershipPerUnit = 200;
        stats.BuffPowers = new[] { WPre["ShieldBuff"] };
        stats.LevelUpParticleEffect = WEffect("LevelUpEffect");
        ThirdPersonControllercs tpc = player.GetComponent<ThirdPersonControllercs>();
        tpc.projectile = WPre["Fireball"].GetComponent<Rigidbody>();
        tpc.disableprojectile = WPre["SlowBolt"].GetComponent<Rigidbody>();
        GameObject camPos = WMake("CamPos", player, new Vector3(0, 2.320435f, 0));
        SaveThis save = player.AddComponent<SaveThis>();
        save.LoadTpye = SaveThis.LOADTYPE.ALWAYSEXISTS;
        save.prefabName = "Player1";
        if (!WorldPrefab("Player1")) WSaved.Add(WPrefab(new GameObject("Player1"))); // never instantiated: a load reuses the scene's Player1

        if (!MouseOrbitImproved.persist)
        {
            GameObject cam = WMake("Main Camera", null, new Vector3(0, 4, -6));
            cam.tag = "MainCamera";
            cam.transform.rotation = Quaternion.Euler(15, 0, 0);
            cam.AddComponent<Camera>();
            cam.AddComponent<MouseOrbitImproved>().target = camPos.transform;
        }
    }

    /// <summary>A party member in the scene, made like its prefab, following Player1.</summary>
    static void WPartyMember(string name, Vector3 pos)
    {
        GameObject go = WScenePut(WPartyUnit(name), pos);
        WSave(go, WPre[name]);
        ThirdPersonControllercs tpc = go.GetComponent<ThirdPersonControllercs>();
        tpc.stayNear = WScene["Player1"].transform;
        Party party = World("Godject").GetComponent<Party>();
        party.Armies.Add(go);
        party.thirdPersons.Add(tpc);
        party.stats.Add(go.GetComponent<CombatStats>());
    }

    /// <summary>Unit, projectile, buff and effect prefabs.</summary>
    static void WUnitPrefabs()
    {
        WProjectile("Fireball", 12);
        WProjectile("DarkBolt", 8);
        WProjectile("Arrow", 15);
        WProjectile("SlowBolt", 10).GetComponent<ProjectileCollision>().effects.Add(EFFECTS.SLOW);
        WPrefab(WMake("ShieldBuff", null, Vector3.zero)).AddComponent<Buff>().effectType = EFFECTS.SHIELD;

        // The party's units: the ones the inventory's army icons raise and the player's summon.
        foreach (string name in new[] { "Knight", "Archer", "GOLEM_mecanim" })
            WSaveTwin(WPartyUnit(name));

        WPrefab(WUnit("Ghoul", true, CREATURETYPE.GHOUL, CLASS.COMMONER, 80, 5, 0, 3));
        WPrefab(WUnit("GolemMinion", true, CREATURETYPE.GOLEM, CLASS.COMMONER, 60, 4, 0, 1));
        GameObject necro = WPrefab(WUnit("Necromancer", true, CREATURETYPE.NECROMANCER, CLASS.MAGE, 80, 3, 8, 2));
        CombatStats necroStats = necro.GetComponent<CombatStats>();
        necroStats.Summon = new[] { WPre["GolemMinion"] };
        necroStats.SummoningLeadershipPerUnit = 150;
        necro.GetComponent<AIEnemy>().projectile = WPre["DarkBolt"].GetComponent<Rigidbody>();
        // A caster that breathes on what is within 10 units and shoots farther.
        GameObject cyclops = WPrefab(WUnit("Cyclops", true, CREATURETYPE.CYCLOPS, CLASS.MAGE, 400, 40, 20, 3));
        AIEnemy breather = cyclops.GetComponent<AIEnemy>();
        breather.projectile = WPre["DarkBolt"].GetComponent<Rigidbody>();
        breather.BreathPrefab = WEffect("Breath");
        breather.BreathParent = WMake("Mouth", cyclops, new Vector3(0, 1.8f, 0.5f)).transform;
        WPrefab(WUnit("Leviathon", true, CREATURETYPE.DAEMON, CLASS.COMMONER, 300, 20, 0, 2));
    }

    /// <summary>A party unit by name: its stats and special.</summary>
    static GameObject WPartyUnit(string name)
    {
        GameObject go;
        switch (name)
        {
            case "Knight":
                go = WUnit(name, false, CREATURETYPE.KNIGHT, CLASS.COMMONER, 50, 10, 0, 3);
                go.GetComponent<ThirdPersonControllercs>().special = SPECIALS.TAUNT;
                go.GetComponent<CombatStats>().baseLeadership = 30;
                break;
            case "Archer":
                go = WUnit(name, false, CREATURETYPE.ARCHER, CLASS.COMMONER, 60, 3, 6, 4);
                go.GetComponent<ThirdPersonControllercs>().projectile = WPre["Arrow"].GetComponent<Rigidbody>();
                go.GetComponent<CombatStats>().baseLeadership = 20;
                break;
            case "ogreMount":
                go = WUnit(name, false, CREATURETYPE.OGRE, CLASS.COMMONER, 250, 15, 0, 1);
                go.GetComponent<ThirdPersonControllercs>().special = SPECIALS.MOUNT;
                WMake("MountPoint", go, new Vector3(0, 2.2f, 0));
                break;
            default: // the golem the player summons
                go = WUnit(name, false, CREATURETYPE.GOLEM, CLASS.COMMONER, 60, 5, 0, 1);
                break;
        }
        return go;
    }

    /// <summary>
    /// A unit: CharacterController, Animator, CombatStats, the controller (an enemy: AIEnemy, tag
    /// teamfightall on layer 10; else ThirdPersonControllercs, tag Party), Selectable, the children
    /// ProjectilePoint and HUD. Arrays the inspector would
    /// leave empty are empty, not null.
    /// </summary>
    static GameObject WUnit(string name, bool enemy, CREATURETYPE type, CLASS cls, float hp, float melee, float magic, int units)
    {
        GameObject go = WMake(name, null, Vector3.zero);
        CharacterController cc = go.AddComponent<CharacterController>();
        cc.radius = 0.5f;
        cc.height = 2f;
        cc.center = new Vector3(0, 1, 0);
        go.AddComponent<Animator>();
        WStats(go, type, cls, hp, melee, magic, units);
        GameObject hit = WEffect("HitEffect");
        if (enemy)
        {
            AIEnemy ai = go.AddComponent<AIEnemy>();
            ai.LaunchPoints = new List<Transform>();
            ai.hitEffect = hit;
        }
        else
        {
            go.AddComponent<ThirdPersonControllercs>().hitEffect = hit;
        }
        WMake("ProjectilePoint", go, new Vector3(0, 1.5f, 0.6f));
        go.AddComponent<Selectable>();
        WHud(go);
        go.tag = enemy ? "teamfightall" : "Party";
        go.layer = enemy ? 10 : 0;
        return go;
    }

    static GameObject WStats(GameObject go, CREATURETYPE type, CLASS cls, float hp, float melee, float magic, int units)
    {
        CombatStats cs = go.AddComponent<CombatStats>();
        cs.CreatureType = type;
        cs.Class = cls;
        cs.MaxHealth = cs.Health = hp;
        cs.meleeDamage = melee;
        cs.magicDamgePerUnit = magic;
        cs.units = cs.OriginalUnits = units;
        cs.abilities = new GameObject[0];
        cs.BuffPowers = new GameObject[0];
        cs.Summon = new GameObject[0];
        cs.CalculateLeadershipOfOne(); // what Awake works out; prefabs never wake, and summoners read it
        return go;
    }

    /// <summary>The child "HUD" whose AddUnitPanel makes the unit's panel (panel prefab set in WFinish).</summary>
    static void WHud(GameObject unit)
    {
        WMake("HUD", unit, new Vector3(0, 2.6f, 0)).AddComponent<AddUnitPanel>();
    }

    /// <summary>A spawner (SphereCollider trigger, layer Ignore Raycast, tag DelOnLoad) of that enemy prefab.</summary>
    static GameObject WSpawner(string name, string enemy, float radius, int questNo)
    {
        GameObject go = WTrigger(name, Vector3.zero, radius);
        go.tag = "DelOnLoad";
        SpawnEnemy spawn = go.AddComponent<SpawnEnemy>();
        spawn.Enemy = enemy == null ? null : WPre[enemy];
        spawn.questNo = questNo;
        return go;
    }

    /// <summary>An object with a trigger sphere, on layer 2 so that mouse and camera rays pass through it.</summary>
    static GameObject WTrigger(string name, Vector3 pos, float radius)
    {
        GameObject go = WMake(name, null, pos);
        go.layer = 2;
        SphereCollider sc = go.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = radius;
        sc.center = Vector3.up; // the height of a body, so a rider on a mount touches it too
        return go;
    }

    /// <summary>The chest (random loot and a sword) and the shop (knights and a ring).</summary>
    static void WChests()
    {
        WTwin(() => WChest("Chest", InsideChest.VendorType.Chest,
            WItem(null, "ChestSlot0", 1, InsideChest.ICONCONTENTS.MIXED), WItem(null, "ChestSlot1", 1, InsideChest.ICONCONTENTS.ARMY),
            WItem("Sword", "ChestSlot2", 1, InsideChest.ICONCONTENTS.ITEM)), new Vector3(5, 0, 5));
        WTwin(() => WChest("Shop", InsideChest.VendorType.Shop,
            WItem("KnightIcon", "ChestSlot0", 10, InsideChest.ICONCONTENTS.ARMY), WItem("Ring", "ChestSlot1", 1, InsideChest.ICONCONTENTS.ITEM)),
            new Vector3(-5, 0, -5));
    }

    static GameObject WChest(string name, InsideChest.VendorType type, params InsideChest.Item[] items)
    {
        GameObject go = WMake(name, null, Vector3.zero);
        go.tag = "DelOnLoad";
        go.AddComponent<SphereCollider>().radius = 1;
        InsideChest chest = go.AddComponent<InsideChest>();
        chest.vendorType = type;
        chest.itemList.AddRange(items);
        return go;
    }

    /// <summary>A chest entry; no prefab name makes it random loot of that kind, rolled on first opening.</summary>
    static InsideChest.Item WItem(string prefab, string slot, int stacks, InsideChest.ICONCONTENTS contents)
    {
        return new InsideChest.Item { itemPrefabName = prefab ?? string.Empty, slotName = slot, stacks = stacks, iconContents = contents };
    }

    static GameObject WProjectile(string name, float speed)
    {
        GameObject go = WPrefab(WMake(name, null, Vector3.zero));
        go.AddComponent<Rigidbody>();
        SphereCollider sc = go.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = 0.5f;
        go.AddComponent<ProjectileCollision>().speed = speed;
        return go;
    }

    /// <summary>An empty placeholder effect prefab (one per name).</summary>
    static GameObject WEffect(string name)
    {
        return WorldPrefab(name) ?? WPrefab(WMake(name, null, Vector3.zero));
    }

    /// <summary>
    /// Links the world to the UI after BuildLevelUi: HUD panel prefabs, the UI's labels and the
    /// inventory's prefabs for SaveLoadManager.
    /// </summary>
    static void WFinish()
    {
        BuildLevelUi();

        foreach (GameObject go in WScene.Values.Concat(WPre.Values))
            foreach (AddUnitPanel hud in go.GetComponentsInChildren<AddUnitPanel>(true))
                hud.panelPrefab = go.tag == "Party" ? uPartyPanel : uEnemyPanel;

        if (WScene.TryGetValue("Godject", out GameObject god))
        {
            god.GetComponent<Party>().thePlayer = World("Player1");
            god.GetComponent<Party>().CharacterSheet = uInventory.CharacterSheet;
            god.GetComponent<GameEventHandler>().inventory = uInventory;
            QuestManager qm = god.GetComponent<QuestManager>();
            qm.InfoScreen = uRoot.transform.Find("InfoScreen").gameObject;
            qm.InfoLabel = uRoot.transform.Find("InfoScreen/InfoLabel").GetComponent<UILabel>();
        }
        // The kept manager gets the prefabs of this level it lacks too.
        SaveLoadManager manager = World("SaveLoadManager").GetComponent<SaveLoadManager>();
        foreach (GameObject prefab in WSaved.Concat(uInventory.Items).Concat(uInventory.ArmyIcons))
            if (!manager.prefabs.Any(p => p && p.name == prefab.name)) manager.prefabs.Add(prefab);
    }

    // ---- small helpers ----

    static GameObject WMake(string name, GameObject parent, Vector3 localPos)
    {
        GameObject go = new GameObject(name);
        if (parent) go.transform.parent = parent.transform;
        go.transform.localPosition = localPos;
        if (!parent) WScene[name] = go;
        return go;
    }

    /// <summary>Marks a root as a prefab (out of the scene, listed by name).</summary>
    static GameObject WPrefab(GameObject go)
    {
        if (WScene.TryGetValue(go.name, out GameObject same) && same == go) WScene.Remove(go.name);
        WPre[go.name] = go;
        Engine.MarkPrefab(go);
        return go;
    }

    /// <summary>Puts a root built by a maker at pos.</summary>
    static GameObject WScenePut(GameObject go, Vector3 pos)
    {
        go.transform.position = pos;
        return go;
    }

    /// <summary>Saved with SaveThis as an instance of that prefab.</summary>
    static void WSave(GameObject go, GameObject prefab)
    {
        SaveThis save = go.AddComponent<SaveThis>();
        save.prefab = prefab;
        save.prefabName = prefab.name;
    }

    /// <summary>A saved prefab (its SaveThis names itself) that a load can instantiate.</summary>
    static GameObject WSaveTwin(GameObject go)
    {
        WPrefab(go);
        WSave(go, go);
        WSaved.Add(go);
        return go;
    }

    /// <summary>A saved scene object made by make, and its prefab (made by make too, on the first build).</summary>
    static GameObject WTwin(System.Func<GameObject> make, Vector3 pos)
    {
        GameObject go = WScenePut(make(), pos);
        GameObject prefab = WorldPrefab(go.name);
        if (!prefab)
        {
            prefab = WSaveTwin(make());
            WScene[go.name] = go; // the prefab's make took the name over
        }
        WSave(go, prefab);
        return go;
    }
}
