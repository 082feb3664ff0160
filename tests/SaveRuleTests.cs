/*
 * Round-trip tests for saving and loading. Start begins a new game and presses Escape. Save and
 * Load then drive the save and load panels purely through typed input lines. Each test first sets
 * values, saves to a slot, and then changes those same values on purpose. It then loads the slot
 * and checks that every saved value is back while every later change is gone.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Save and load round trips (SaveLoadManager): each saved block comes back with the values it had
/// at the save, whatever changed in between. Saved and loaded with the menu's typed lines.
/// </summary>
public class SaveRuleTests : GameTest
{
    void Start()
    {
        NewGame();
        Run("wait 0.5", "key Escape");
    }

    /// <summary>
    /// Clicks SaveButton before and after the save, ticks the slot's toggle, calls OnSave, and
    /// gives it half a second to finish.
    /// </summary>
    void Save(string slot) =>
        Run("click SaveButton", "wait 0.1", "set SavePanel/" + slot + " true", "call SavePanel OnSave", "wait 0.5", "click SaveButton");

    void Load(string slot)
    {
        // A load gets two seconds, longer than a save. The LoadStatus check makes a failed load
        // stop the test here rather than in the value checks that follow.
        Run("click LoadButton", "wait 0.1", "set LoadPanel/" + slot + " true", "call LoadPanel OnLoad", "wait 2", "click LoadButton");
        Assert.Equal("Loaded", Ui.Text("LoadStatus"));
    }

    [Fact]
    public void Player_party_members_gold_and_quests_come_back()
    {
        Start();
        CombatStats player = Get<CombatStats>("Player1"), knight = Get<CombatStats>("Knight");
        // The level-1 cap is 200 * 1 * 2 = 400, so 450 reaches level 2. Completing quest 0 below
        // adds 30 more, giving the 480 expected after the load.
        player.AddExperience(450); // level 2 (480 with quest 0's 30)
        knight.ChangeUnits(2);
        knight.Health = 20;
        Run("key I", "drag Backpack1/ArcherIcon DeployedArmySlot1", "key I");
        Get<CombatStats>("Archer").ChangeUnits(2);
        // One kill toward quest 1, which needs two, so it stays open at 1/2.
        QuestManager.qm.KilledForQuest(1);
        QuestManager.qm.ShowQuest(1); // completes quest 0
        Inventory.Inv.SetGold(1234);
        Save("Slot1");

        // Every change from here to the load must be undone by it: gold, a third level, the
        // knight's units and health, the archer taken back out, and a second kill on quest 1 that
        // would complete it.
        Inventory.Inv.SetGold(5);
        player.AddExperience(1000); // level 3
        knight.ChangeUnits(3);
        knight.Health = 50;
        Run("key I", "drag DeployedArmySlot1/ArcherIcon Backpack1", "key I");
        QuestManager.qm.KilledForQuest(1);
        QuestManager.qm.KilledForQuest(2);
        Load("Slot1");

        Assert.Equal((1234, "1234"), (Inventory.Inv.Gold, Inventory.Inv.goldLabel.text));
        Assert.Equal((2, 480f), (player.charLevel, player.experience));
        // Level 2 leadership is 200 * 1.66 = 332; seeing it shows the stats were recomputed for
        // the loaded level.
        Assert.Equal(332f, player.Leadership); // stats of level 2
        // The bar is experience over the level-2 cap of 200 * 2 * 3 = 1200.
        Assert.Equal(480f / 1200f, Get<UISlider>("ExperienceBar").value, 4);
        // Looked up again by name, so the checks read whichever object carries the name after the
        // load.
        knight = Get<CombatStats>("Knight");
        Assert.Equal(2, knight.units);
        Assert.Equal(20f, knight.Health, 2);
        CombatStats archer = Get<CombatStats>("Archer");
        Assert.Equal(2, archer.units);
        Assert.Equal(new[] { "Knight", "Archer" }, Party.party.Armies.Select(a => a.name));
        Draggable icon = Ui.In("DeployedArmySlot1");
        Assert.Equal(("ArcherIcon", 2), (icon.name, icon.stacks));
        Assert.Same(archer.gameObject, icon.ArmyInstance);
        Assert.Null(Ui.In("Backpack1"));
        QuestManager.Quest[] q = QuestManager.qm.Quests;
        Assert.Equal((true, 1), (q[0].completed, q[0].ProgressKills));
        Assert.Equal((false, 1), (q[1].completed, q[1].ProgressKills));
        Assert.Equal((false, 0), (q[2].completed, q[2].ProgressKills));
    }

    [Fact]
    public void Items_chests_and_spawners_come_back()
    {
        Start();
        // Equips the Shield on the armour slot and takes the Sword from chest slot 2 into
        // Backpack3.
        Run("key I", "drag Backpack0/Shield StatSlotArmour", "click Chest", "drag ChestSlot2/Sword Backpack3",
            "call Inventory AcceptExchange", "call Inventory CloseInventory", "key I");
        Draggable sword = Ui.In("Backpack3");
        sword.quality = Draggable.Quality.Masterwork;
        sword.itemLevel = 4;
        Ui.In("Backpack1").ChangeStacks(2);
        // Snapshot of the chest's saved entries, in the string form built by Text, for comparison
        // after the load.
        string[] chest = Get<InsideChest>("Chest").itemList.Select(Text).ToArray();
        Assert.Equal(2, chest.Length); // the rolled loot left in slots 0 and 1

        // Spawners: ghouls dead (spent), cyclops out but alive (back in its spawner after a load).
        SpawnEnemy ghouls = Get<SpawnEnemy>("SpawnGhouls"), cyclops = Get<SpawnEnemy>("SpawnCyclops");
        // The ghouls' flags, leadership and quest number are all set to values the load must
        // restore. The cyclops is only marked spawned, and the load is expected to clear that.
        ghouls.spawned = true;
        ghouls.SetSpawnedUnitIsDead(true);
        ghouls.Leadership = 900;
        ghouls.questNo = 5;
        cyclops.spawned = true;
        Save("Slot2");

        Run("key I", "drag StatSlotArmour/Shield Backpack0", "drag Backpack3/Sword Backpack6", "click Chest");
        Run("drag ChestSlot0/" + Ui.In("ChestSlot0").name + " Backpack4", "call Inventory AcceptExchange", "call Inventory CloseInventory", "key I");
        Ui.In("Backpack1").ChangeStacks(5);
        Load("Slot2");

        Assert.Equal("Shield", Ui.In("StatSlotArmour")?.name);
        // The Shield's +0.25 physical defence sits on top of the level-1 base times 1.33. This
        // shows the loaded equipment is applied to the stats again.
        Assert.Equal(Get<CombatStats>("Player1").basePhysicalDefence * 1.33f + 0.25f, Get<CombatStats>("Player1").currentPhysicalDefence, 4);
        sword = Ui.In("Backpack3");
        Assert.Equal(("Sword", Draggable.Quality.Masterwork, 4, 1), (sword?.name, sword.quality, sword.itemLevel, sword.stacks));
        Assert.Equal(("ArcherIcon", 2), (Ui.In("Backpack1").name, Ui.In("Backpack1").stacks));
        Assert.Null(Ui.In("Backpack0"));
        Assert.Null(Ui.In("Backpack4"));
        Assert.Null(Ui.In("Backpack6"));
        Assert.Equal(chest, Get<InsideChest>("Chest").itemList.Select(Text));
        // The Shop was never touched, so its two entries come back exactly as the scene set them.
        Assert.Equal(new[] { "KnightIcon ChestSlot0 10 Sturdy 1 ARMY", "Ring ChestSlot1 1 Sturdy 1 ITEM" },
            Get<InsideChest>("Shop").itemList.Select(Text));

        ghouls = Get<SpawnEnemy>("SpawnGhouls");
        Assert.Equal((true, true, 900f, 5), (ghouls.spawned, ghouls.GetSpawnedUnitIsDead(), ghouls.Leadership, ghouls.questNo));
        // Position and collider radius are checked against the scene's spawner values.
        Assert.Equal(new Vector3(0, 0, 15), ghouls.transform.position);
        Assert.Equal(8f, ghouls.GetComponent<SphereCollider>().radius);
        cyclops = Get<SpawnEnemy>("SpawnCyclops");
        Assert.Equal((false, false), (cyclops.spawned, cyclops.GetSpawnedUnitIsDead()));
        // Exactly one object is named SpawnGhouls, so the load left no duplicate spawner next to
        // the scene's.
        Assert.Single(Engine.AllObjects(false), g => g.name == "SpawnGhouls");
    }

    /// <summary>
    /// Joins an item's fields with spaces, for example "Ring ChestSlot1 1 Sturdy 1 ITEM", so whole
    /// chest lists compare as strings.
    /// </summary>
    static string Text(InsideChest.Item i) =>
        i.itemPrefabName + " " + i.slotName + " " + i.stacks + " " + i.quality + " " + i.ItemLevel + " " + i.iconContents;
}
