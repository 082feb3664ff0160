/*
 * Ui finds objects by path through Commands.Find and reads their labels, active state, slot icons
 * and tooltip text. UiJobTests starts each test in level 1 through Start: New Game on normal, then
 * half a second of frames. Each test then plays menus, HUD buttons, the inventory, chests, shops
 * and save/load with typed lines. It checks labels, slot files in the data folder, PlayerPrefs and
 * component fields. Each test gets GameTest's fresh engine and its own temporary folder, so a slot
 * saved in one test is never seen by another.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Small lookups shared by the UI, inventory and save tests (objects by the host's PATH, active or not).</summary>
static class Ui
{
    public static GameObject Obj(string path) => Commands.Find(path);
    public static string Text(string path) => Obj(path).GetComponent<UILabel>().text;
    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a label under a closed panel
    /// counts as hidden even if it is active itself.
    /// </summary>
    public static bool Shown(string path) => Obj(path).activeInHierarchy;
    /// <summary>The icon in that inventory, chest or shop slot, or null.</summary>
    public static Draggable In(string slot) => Obj(slot).GetComponent<ContainerSlot>().draggable;
    /// <summary>
    /// shownText is null once the tooltip is turned off.
    /// </summary>
    public static string Tooltip => Obj("Tooltip").GetComponent<UITooltip>().shownText;
}

/// <summary>
/// The menus and HUD played with typed lines after New Game (normal difficulty):
/// what the player sees on labels and panels, or what the game stored.
/// </summary>
public class UiJobTests : GameTest
{
    /// <summary>
    /// The extra half second runs more frames after the level has loaded, before the test acts.
    /// </summary>
    void Start() { NewGame(); Run("wait 0.5"); }

    [Fact]
    public void save_writes_the_chosen_slot_shows_its_time_and_is_refused_in_combat()
    {
        Start();
        // Escape opens the menu. Setting a slot's toggle true chooses that slot, and OnSave writes
        // the file named after it.
        Run("key Escape", "click SaveButton", "wait 0.1", "set SavePanel/Slot2 true", "call SavePanel OnSave");
        // "Saved" and the slot's time show only once the whole save is written.
        for (int frame = 0; frame < 30 && Ui.Text("SaveStatus") != "Saved"; frame++)
            Run("wait 0");
        // The loop above stops as soon as "Saved" shows; after 30 single-frame waits it gives up
        // and the asserts below fail.
        string file = Path.Combine(DataDir, "Slot2");
        Assert.Contains("sceneObjectCount", File.ReadAllText(file));
        // Both sides go through DateTime.ToString in the same culture, so the label must hold the
        // file's exact write time.
        Assert.Equal(File.GetLastWriteTime(file).ToString(), Ui.Text("SavePanel/Slot2/Slot2"));
        Assert.False(File.Exists(Path.Combine(DataDir, "Slot1")));
        Assert.Equal("--Empty--", Ui.Text("SavePanel/Slot1/Slot1"));
        // The save steps off the mount and gets back on.
        Assert.True(Get<ThirdPersonControllercs>("Player1").mounted);

        // Ride into the ghouls: once they fight, no save.
        Run("click SaveButton", "key M", "axis Vertical 1", "wait 2", "axis Vertical 0", "wait 1");
        Assert.True(Get<ThirdPersonControllercs>("Player1").GetInCombat());
        // While in combat OnSave only sets the status; no Slot3 file is created.
        Run("click SaveButton", "wait 0.1", "set SavePanel/Slot3 true", "call SavePanel OnSave", "wait 0.5");
        Assert.Equal("Cannot save while in combat!", Ui.Text("SaveStatus"));
        Assert.False(File.Exists(Path.Combine(DataDir, "Slot3")));
    }

    [Fact]
    public void loading_in_the_level_brings_back_gold_quests_armies_items_and_chests()
    {
        Start();
        // The last click closes the save panel before play goes on.
        Run("key Escape", "click SaveButton", "wait 0.1", "set SavePanel/Slot3 true", "call SavePanel OnSave", "wait 0.5", "click SaveButton");
        CombatStats player = Get<CombatStats>("Player1");
        // Read before the shield is worn; the shield adds 50, and the load must undo that.
        float maxHealth = player.MaxHealth;

        // Play on: shield worn, archers raised, the chest's sword taken, a quest done.
        Run("key I", "drag Backpack0/Shield StatSlotArmour", "drag Backpack1/ArcherIcon DeployedArmySlot1",
            "click Chest", "drag ChestSlot2/Sword Backpack3", "call Inventory AcceptExchange", "call Inventory CloseInventory",
            "key I", "click QuestGiver/QuestButton", "axis Vertical 1", "wait 1.6", "axis Vertical 0", "wait 0.5");
        // Talking to the quest giver pays gold, so the amount has moved from the starting 1000.
        Assert.NotEqual(1000, Inventory.Inv.Gold);
        Assert.True(Get<ThirdPersonControllercs>("Player1").GetInCombat()); // the load ends this fight

        Run("click LoadButton", "wait 0.1");
        Assert.Equal(File.GetLastWriteTime(Path.Combine(DataDir, "Slot3")).ToString(), Ui.Text("LoadPanel/Slot3/Slot3"));
        // Two seconds give the load time to finish.
        Run("set LoadPanel/Slot3 true", "call LoadPanel OnLoad", "wait 2");
        Assert.Equal("Loaded", Ui.Text("LoadStatus"));
        // Each later change is undone: gold and its label, the shield's health, the quest, the
        // raised archers, the moved icons and the sword back in chest slot 2.
        Assert.Equal(1000, Inventory.Inv.Gold);
        Assert.Equal("1000", Ui.Text("Inventory/Gold"));
        Assert.Equal(maxHealth, player.MaxHealth);
        Assert.False(QuestManager.qm.Quests[0].completed);
        Assert.Equal(new[] { "Knight" }, Party.party.Armies.Select(a => a.name));
        Assert.Equal("Shield", Ui.In("Backpack0")?.name);
        Assert.Equal("ArcherIcon", Ui.In("Backpack1")?.name);
        Assert.Null(Ui.In("StatSlotArmour"));
        Assert.Null(Ui.In("Backpack3"));
        Assert.Null(Ui.In("DeployedArmySlot1"));
        Assert.Contains(Get<InsideChest>("Chest").itemList, i => i.itemPrefabName == "Sword" && i.slotName == "ChestSlot2");
        Assert.False(Ui.Shown("LoadingScreen"));

        // Out of combat, a save made at once after the load brings back the icons that the load made.
        Assert.Empty(Get<EnemyParty>("Godject").Enemies);
        // The first click closes the load panel and the last closes the save panel. Loading Slot2
        // again must bring back the icons that the first load rebuilt.
        Run("click LoadButton", "click SaveButton", "wait 0.1", "set SavePanel/Slot2 true", "call SavePanel OnSave", "wait 0.5", "click SaveButton");
        Assert.Equal("Saved", Ui.Text("SaveStatus"));
        Run("click LoadButton", "wait 0.1", "set LoadPanel/Slot2 true", "call LoadPanel OnLoad", "wait 2");
        Assert.Equal("ArcherIcon", Ui.In("Backpack1")?.name);
    }

    [Fact]
    public void difficulty_slider_is_stored_handed_on_and_divides_kill_rewards()
    {
        Start();
        Run("key Escape", "click SettingsButton");
        // The settings slider maps difficulty to a value: normal is 0.5 and 0.75 gives HARD, which
        // stores that enum and sets the multiplier to 1.25.
        Assert.Equal(0.5f, Get<UISlider>("DifficultySlider").value); // normal, from the title's choice
        Run("set DifficultySlider 0.75", "call DifficultySlider OnDifficultyChange");
        Assert.Equal((int)PrefKeys.DIFFICULTY.HARD, PlayerPrefs.GetInt(PrefKeys.DIFFICULTY_KEY, -1));
        Assert.Equal(1.25f, GameEventHandler.GE.GetDifficultyMultipler());

        // A kill pays the rolled gold divided by 1.25.
        CombatStats guardian = Get<CombatStats>("PortalGuardian");
        int gold = Inventory.Inv.Gold;
        // The seed is set to 99 here and again before the test's own Range call, so the test
        // repeats the roll the kill made. This relies on the kill making its gold roll as the
        // first draw.
        UnityEngine.Random.seed = 99;
        // Ten times the health of the whole stack kills every unit in one call.
        guardian.ChangeHealth(-guardian.MaxHealth * guardian.units * 10, DAMAGETYPE.PHYSICAL);
        Assert.False(guardian.isAlive());
        float pool = guardian.OriginalUnits * guardian.leadershipPerUnit;
        UnityEngine.Random.seed = 99;
        // Random.Range on ints leaves out its max, so the roll lies in [pool/12, pool/4). For
        // example, a pool of 120 rolls in [10, 30); a roll of 20 pays (int)(20 / 1.25) = 16 gold.
        int roll = UnityEngine.Random.Range((int)(pool / 12), (int)(pool / 4));
        Assert.Equal((int)(roll / 1.25f), Inventory.Inv.Gold - gold);
    }

    [Fact]
    public void graphics_toggles_set_the_quality_and_the_level_features_follow()
    {
        Start();
        Assert.True(Ui.Shown("Grass"));
        // Quality level 1 turns the level's grass off; level 5 turns it back on.
        Run("key Escape", "click SettingsButton", "set Graphics/1 true", "call Graphics OnApplyGraphics");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(Ui.Shown("Grass"));
        Run("set Graphics/5 true", "call Graphics OnApplyGraphics");
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.True(Ui.Shown("Grass"));
    }

    [Fact]
    public void sound_sliders_set_master_audio_and_the_listener()
    {
        Start();
        // The music slider changes only the playlist volume; the master volume stays at the 1 that
        // StartProgram set.
        Run("key Escape", "click SettingsButton", "set MusicSlider 0.3", "call Sound OnMusicChange");
        Assert.Equal(0.3f, MasterAudio.PlaylistMasterVolume);
        Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
        // The sound slider sets both MasterAudio's master volume and AudioListener.volume.
        Run("set SoundSlider 0.6", "call Sound OnSoundChange");
        Assert.Equal(0.6f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(0.6f, AudioListener.volume);
        // Reopened later, the sliders show the volumes.
        Run("set MusicSlider 1", "set SoundSlider 1", "click SettingsButton", "wait 1", "click SettingsButton");
        Assert.Equal(0.3f, Get<UISlider>("MusicSlider").value);
        Assert.Equal(0.6f, Get<UISlider>("SoundSlider").value);
    }

    [Fact]
    public void enemy_hud_buttons_tank_weaken_summon_and_queue()
    {
        Start();
        // With no army in the party and no one selected, an order sends no one.
        const string guardianSummon = "PortalGuardian/HUD/EnemyPanel/Summon";
        // Moving the Knight's icon out of the deployed slot takes it out of the party, so no third
        // person is left to order.
        Run("key I", "drag DeployedArmySlot0/KnightIcon Backpack5", "wait 0.1");
        Assert.Empty(Party.party.thirdPersons);
        // With Fire2 held and no one in the party, the summon order must not throw, and its queue
        // label stays empty.
        string order = Run("hold Fire2", "wait 0.1", "click " + guardianSummon, "release Fire2", "wait 0.1");
        Assert.DoesNotContain("Exception", order);
        Assert.Equal("", Ui.Text(guardianSummon + "/Queued"));
        // The Knight goes back into the party and the inventory closes.
        Run("drag Backpack5/KnightIcon DeployedArmySlot0", "key I", "wait 0.1");

        Run("key M", "axis Vertical 1", "wait 2", "axis Vertical 0");
        const string panel = "Ghoul(Clone)/HUD/EnemyPanel/";
        GameObject ghoul = Ui.Obj("Ghoul(Clone)");
        // A Unity object is false when null or destroyed, so this checks that the ghoul exists
        // before its panel is read.
        Assert.True(ghoul && Ui.Shown(panel + "TankIt"));
        Run("call " + panel + "Weaken OnTooltip true");
        Assert.Equal("Damage Over Time, Weaken Attacks/Armour", Ui.Tooltip);
        Run("call " + panel + "Summon OnTooltip true");
        Assert.Equal("Summons a golem", Ui.Tooltip);

        ThirdPersonControllercs knight = Get<ThirdPersonControllercs>("Knight"), player = Get<ThirdPersonControllercs>("Player1");
        // The Knight, selected, is ordered at the ghoul before it tanks.
        Run("click Knight", "hold Fire2", "wait 0.1", "click " + panel + "Summon", "release Fire2", "wait 0.1", "click Knight");
        // The Knight was ordered at the ghoul just before, so TankIt makes it tank that same
        // ghoul.
        Run("click " + panel + "TankIt");
        Assert.True(knight.Tanking);
        Assert.Same(ghoul.transform, knight.targetTransform);
        // Without Fire2, Weaken is the player's own action and is recorded as DISABLE.
        Run("click " + panel + "Weaken");
        Assert.Equal(ACTIONS.DISABLE, player.GetLastRequestedAction());

        // Without Fire2 the player summons a golem that joins the party.
        Run("click " + panel + "Summon");
        Assert.Equal(ACTIONS.SUMMON, player.GetLastRequestedAction());
        Run("wait 2");
        ThirdPersonControllercs golem = Party.party.thirdPersons.Single(t => t.name == "GOLEM_mecanim");
        // With Fire2 held the free golem is sent too: two now target the ghoul.
        Run("hold Fire2", "wait 0.1", "click " + panel + "Summon");
        Assert.Same(ghoul.transform, golem.targetTransform);
        Assert.Equal("2", Ui.Text(panel + "Summon/Queued"));

        // Once the ghoul dies the tank stops tanking, though it still holds its order.
        Run("wait 8");
        Assert.False(ghoul.GetComponent<CombatStats>().isAlive());
        Assert.False(knight.Tanking);
    }

    [Fact]
    public void party_hud_buttons_purge_and_special_with_tooltips()
    {
        Start();
        // Special's tooltip depends on the party member: a taunt for the Knight, mounting for the
        // steed.
        Run("call Knight/HUD/PartyPanel/Special OnTooltip true");
        Assert.Equal("Short Range AOE taunt 3 seconds", Ui.Tooltip);
        Run("call ogreMount/HUD/PartyPanel/Special OnTooltip true");
        Assert.Equal("Mount Unit", Ui.Tooltip);
        Run("call Knight/HUD/PartyPanel/Purge OnTooltip true");
        Assert.Equal("Debuff", Ui.Tooltip);
        Run("call Knight/HUD/PartyPanel/Purge OnTooltip false");
        Assert.Null(Ui.Tooltip);

        ThirdPersonControllercs knight = Get<ThirdPersonControllercs>("Knight");
        // A slow effect is added directly, so that Purge has something to remove.
        knight.AddToEffectList(new EffectSlow());
        // Purge prints "Purged", removes the slow and adds a Purge(Clone) child to the Knight.
        Assert.Contains("Purged", Run("click Knight/HUD/PartyPanel/Purge"));
        Assert.Null(knight.HasEffect(EFFECTS.SLOW));
        Assert.NotNull(knight.transform.Find("Purge(Clone)"));

        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        Assert.True(player.mounted);
        // The steed's Special toggles riding: the first click takes the player off, the second
        // puts it back on ogreMount.
        Run("click ogreMount/HUD/PartyPanel/Special", "wait 0.5");
        Assert.False(player.mounted);
        Run("click ogreMount/HUD/PartyPanel/Special", "wait 0.5");
        Assert.True(player.mounted);
        Assert.Same(Ui.Obj("ogreMount"), player.Steed);
        Assert.Contains("MasterAudio plays Taunt", Run("click Knight/HUD/PartyPanel/Special"));
    }

    [Fact]
    public void quest_giver_shows_the_quest_pays_the_talk_quest_and_info_screens_open()
    {
        Start();
        CombatStats player = Get<CombatStats>("Player1");
        Run("click QuestGiver/QuestButton");
        Assert.True(Ui.Shown("Window 1 (Interaction)"));
        Assert.Equal("Clean the sewers!", Ui.Text("TitleLabel"));
        // The reward shown is that of the quest on the window; what talking pays is checked below.
        Assert.Equal("+200 Exp +400 Gold", Ui.Text("TheReward"));
        Assert.Equal("0/2", Ui.Text("QuestCount"));
        Assert.Equal("Mummy stacks destroyed", Ui.Text("SimpleQuestText"));
        // Talking to the giver completes quest 0: +10 gold, +30 experience, the message for 3.5 s.
        Assert.True(QuestManager.qm.Quests[0].completed);
        // Up from the starting 1000 gold and 0 experience.
        Assert.Equal(1010, Inventory.Inv.Gold);
        Assert.Equal(30f, player.experience);
        Assert.True(Ui.Shown("QuestCompleteMessage"));
        // Four seconds outlast the message's 3.5 seconds.
        Run("wait 4");
        Assert.False(Ui.Shown("QuestCompleteMessage"));
        Run("click QuestClose");
        Assert.False(Ui.Shown("Window 1 (Interaction)"));

        // F1 and F2 share one InfoScreen: F1 shows the controls and F2 the credits.
        Run("key F1");
        Assert.True(Ui.Shown("InfoScreen"));
        Assert.StartsWith("Q - Toggle Slow time", Ui.Text("InfoLabel"));
        Run("click InfoClose");
        Assert.False(Ui.Shown("InfoScreen"));
        Run("key F2");
        Assert.True(Ui.Shown("InfoScreen"));
        Assert.StartsWith("Credits:", Ui.Text("InfoLabel"));
    }

    [Fact]
    public void items_chests_shops_and_army_icons()
    {
        Start();
        CombatStats player = Get<CombatStats>("Player1");
        Run("key I");
        Assert.True(Ui.Shown("Inventory"));
        float health = player.MaxHealth, defence = player.currentPhysicalDefence;
        // The shield adds 50 max health and 0.25 physical defence; the defence is compared to 4
        // decimal places because it is a float.
        Run("drag Backpack0/Shield StatSlotArmour");
        Assert.Equal(health + 50, player.MaxHealth);
        Assert.Equal(defence + 0.25f, player.currentPhysicalDefence, 4);
        // The sheet shows the base value 200, then the total between NGUI colour tags: green, then
        // back to white.
        Assert.Contains("Max Health 200 ([00FF00]" + (health + 50) + "[FFFFFF])", Ui.Text("Inventory/CharacterSheet"));

        // The chest: random loot rolled on opening, the sword taken for free.
        Run("click Chest");
        // Chest slots 0 and 1 hold loot rolled when the chest opens; slot 1 always holds an army
        // icon.
        string loot = Ui.In("ChestSlot0").name, army = Ui.In("ChestSlot1").name;
        Assert.Contains(loot, Inventory.Inv.Items.Concat(Inventory.Inv.ArmyIcons).Select(p => p.name));
        Assert.Contains(army, Inventory.Inv.ArmyIcons.Select(p => p.name));
        Run("drag ChestSlot2/Sword Backpack3");
        Assert.True(Ui.Shown("Exchange"));
        // A chest item costs 0, so accepting moves the sword and leaves gold at 1000.
        Assert.Equal("0", Ui.Text("CostOfOne"));
        Run("call Inventory AcceptExchange");
        Assert.Equal("Sword", Ui.In("Backpack3")?.name);
        Assert.Equal(1000, Inventory.Inv.Gold);
        Run("call Inventory CloseInventory", "wait 0.1");
        // After closing, the chest keeps only the two items left in it; reopening it shows the
        // same loot, not a new roll.
        Assert.Equal(new[] { loot, army }, Get<InsideChest>("Chest").itemList.Select(i => i.itemPrefabName));
        Run("click Chest");
        Assert.Equal(loot, Ui.In("ChestSlot0").name);
        Run("call Inventory CloseInventory", "wait 0.1");

        // The shop: half of its 10 knights for 30 gold each; the sword sold for 50.
        // Closing the shop with the exchange window open closes that window too.
        Run("click Shop", "drag ChestSlot0/KnightIcon Backpack4", "call Inventory CloseInventory", "wait 0.1");
        Assert.False(Ui.Shown("Exchange"));
        // The scrollbar at 0.5 of the shop's 10 knights buys 5, which at 30 gold each costs 150.
        Run("click Shop", "drag ChestSlot0/KnightIcon Backpack4", "set ExchangeScrollBar 0.5", "call Inventory OnScrollBarChange");
        Assert.Equal("5", Ui.Text("NumberBuying"));
        Assert.Equal("150", Ui.Text("TotalCost"));
        Run("call Inventory AcceptExchange");
        // The stack splits 5 and 5, and gold drops from 1000 to 850.
        Assert.Equal(5, Ui.In("Backpack4").stacks);
        Assert.Equal(5, Ui.In("ChestSlot0").stacks);
        Assert.Equal(850, Inventory.Inv.Gold);
        // Dropping the sword into a shop slot sells it for 50: 850 becomes 900.
        Run("drag Backpack3/Sword ChestSlot5");
        Assert.Equal(900, Inventory.Inv.Gold);
        Assert.Equal("900", Ui.Text("Inventory/Gold"));
        Run("call Inventory CloseInventory", "wait 0.1");
        // The shop's stored list, in order, once the inventory closes.
        Assert.Equal(new[] { "KnightIcon:5", "Ring:1", "Sword:1" },
            Get<InsideChest>("Shop").itemList.Select(i => i.itemPrefabName + ":" + i.stacks));

        // Army icons raise and remove armies.
        Run("drag Backpack1/ArcherIcon DeployedArmySlot1");
        GameObject archers = Party.party.Armies.Single(a => a.name == "Archer");
        Assert.Equal(3, archers.GetComponent<CombatStats>().units);
        Run("drag DeployedArmySlot1/ArcherIcon Backpack1", "wait 0.1");
        // The army is destroyed, so a guard on a being true skips destroyed entries; the icon
        // keeps its 3 stacks.
        Assert.DoesNotContain(Party.party.Armies, a => a && a.name == "Archer");
        Assert.False(archers);
        Assert.Equal(3, Ui.In("Backpack1").stacks);
    }

    [Fact]
    public void minimap_hides_and_shows_with_its_camera()
    {
        Start();
        // Hiding the minimap also turns off its camera, and showing it turns the camera back on.
        Run("call MiniMapToggle HideMiniMap");
        Assert.False(Ui.Shown("MiniMap"));
        Assert.False(Ui.Shown("MinimapCamera"));
        Run("call MiniMapToggle ShowMiniMap");
        Assert.True(Ui.Shown("MiniMap"));
        Assert.True(Ui.Shown("MinimapCamera"));
    }

    [Fact]
    public void time_bar_shows_slow_time_and_a_hud_button_restores_it()
    {
        Start();
        UISlider bar = Get<UISlider>("TimeBar");
        // Q toggles slow time: the bar reads 0.25 while slow and 1 at normal speed.
        Run("key Q");
        Assert.Equal(0.25f, bar.value);
        Run("key Q");
        Assert.Equal(1f, bar.value);
        // Time is slowed again, and the Knight's Purge button brings both the bar and
        // Time.timeScale back to 1.
        Run("key Q", "click Knight/HUD/PartyPanel/Purge", "wait 0.1");
        Assert.Equal(1f, bar.value);
        Assert.Equal(1f, Time.timeScale);
    }
}
