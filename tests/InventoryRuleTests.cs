using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules under the inventory and quest jobs: the exchange window's caps, the stats items give,
/// the drop rules of the icons, and quest rewards. The scene's prices and stats: Knight icon 30
/// gold (unit leadership 30), Archer icon 20 (leadership 20), Sword 50, Shield 40 (+25% physical
/// defence, +50 health), Ring 100 (+15 magic, +60 leadership); the player starts with 1000 gold
/// and 266 leadership (level 1: 200 * 1.33).
/// </summary>
public class InventoryRuleTests : GameTest
{
    CombatStats player;

    void Start()
    {
        NewGame();
        Run("wait 0.5", "key I");
        player = Get<CombatStats>("Player1");
        Assert.Equal(266f, player.Leadership);
    }

    [Fact]
    public void Exchange_offers_the_least_of_stack_gold_and_leadership_and_buys_what_the_bar_picks()
    {
        Start();
        Run("drag DeployedArmySlot0/KnightIcon Backpack7", "click Shop");
        // Into a deployed slot: 266 / 30 = 8 of the 10 knights (gold would allow 33).
        Run("drag ChestSlot0/KnightIcon DeployedArmySlot1");
        Assert.Equal("KnightIcon", Ui.In("ChestSlot0").name); // the icon waits in the shop
        Assert.True(Ui.Shown("Exchange"));
        Assert.Equal(("30", "8", "240"), (Ui.Text("CostOfOne"), Ui.Text("Available"), Ui.Text("TotalCost")));
        Run("click ExchangeCancel");
        // At level 2 the player leads 200 * 1.66 = 332: 11, so the whole stack of 10.
        player.AddExperience(401);
        Assert.Equal(332f, player.Leadership);
        Run("drag ChestSlot0/KnightIcon DeployedArmySlot1");
        Assert.Equal("10", Ui.Text("Available"));
        Run("click ExchangeCancel");

        // Into the backpack with 100 gold: 3 affordable; the bar's half snaps to 2 of 3; none bought leaves all as it was.
        Inventory.Inv.SetGold(100);
        Run("drag ChestSlot0/KnightIcon Backpack4");
        Assert.Equal(("3", "90"), (Ui.Text("Available"), Ui.Text("TotalCost")));
        Run("set ExchangeScrollBar 0.5", "call Inventory OnScrollBarChange");
        Assert.Equal(("2", "60"), (Ui.Text("NumberBuying"), Ui.Text("TotalCost")));
        Run("set ExchangeScrollBar 0", "call Inventory AcceptExchange");
        Assert.False(Ui.Shown("Exchange"));
        Assert.Null(Ui.In("Backpack4"));
        Assert.Equal((10, 100), (Ui.In("ChestSlot0").stacks, Inventory.Inv.Gold));

        // The whole stack moves the icon itself: 10 * 30 with 300 gold.
        Inventory.Inv.SetGold(300);
        Draggable knights = Ui.In("ChestSlot0");
        Run("drag ChestSlot0/KnightIcon Backpack4", "call Inventory AcceptExchange");
        Assert.Null(Ui.In("ChestSlot0"));
        Assert.Same(knights, Ui.In("Backpack4"));
        Assert.Equal((10, 0), (knights.stacks, Inventory.Inv.Gold));
        Assert.Equal(Vector3.one, knights.transform.localScale);

        // Shift splits a stack of one's own, free: half of the 10.
        Run("call Inventory CloseInventory", "hold LeftShift", "wait 0.1", "drag Backpack4/KnightIcon Backpack6");
        Assert.Equal(("0", "10"), (Ui.Text("CostOfOne"), Ui.Text("Available")));
        Run("set ExchangeScrollBar 0.5", "call Inventory AcceptExchange", "release LeftShift");
        Assert.Equal((5, 5, 0), (Ui.In("Backpack4").stacks, Ui.In("Backpack6").stacks, Inventory.Inv.Gold));
    }

    [Fact]
    public void A_shop_item_that_is_no_army_can_be_bought_at_its_price()
    {
        Start();
        Run("click Shop", "drag ChestSlot1/Ring Backpack4");
        if (Ui.Shown("Exchange")) Run("call Inventory AcceptExchange"); // whether or not the game asks how many
        Assert.Equal("Ring", Ui.In("Backpack4")?.name);
        Assert.Equal(900, Inventory.Inv.Gold);
    }

    [Fact]
    public void Stat_slots_give_each_stat_once_however_often_stats_are_recalculated()
    {
        Start();
        float health = player.MaxHealth, attack = player.totalPhysicalDamage, magic = player.totalMagicDamage,
            physical = player.currentPhysicalDefence, magical = player.currentMagicDefence,
            leadership = player.Leadership, summoning = player.TotalSummoningLeadership;
        Draggable shield = Ui.In("Backpack0");
        shield.baseStats = new[] { CharStats.Identifier.Health, CharStats.Identifier.Attack, CharStats.Identifier.Magic,
            CharStats.Identifier.Physical_Defense, CharStats.Identifier.Magic_Defense, CharStats.Identifier.Leadership,
            CharStats.Identifier.Summon }.Select((id, i) => new CharStats { id = id, amount = 10 * (i + 1) }).ToList();

        Run("drag Backpack0/Shield StatSlotArmour", "click Chest", "drag ChestSlot2/Sword Backpack3",
            "call Inventory AcceptExchange", "drag Backpack3/Sword StatSlotWeapon");
        for (int call = 0; call < 3; call++)
        {
            Assert.Equal(health + 10, player.MaxHealth);
            Assert.Equal(attack + 20 + 10, player.totalPhysicalDamage); // the sword's +10 too
            Assert.Equal(magic + 30, player.totalMagicDamage);
            Assert.Equal(magic + 30, player.magicDamgePerUnit);
            Assert.Equal(physical + 0.40f, player.currentPhysicalDefence, 4);
            Assert.Equal(magical + 0.50f, player.currentMagicDefence, 4);
            Assert.Equal(leadership + 60, player.Leadership);
            Assert.Equal(summoning + 70, player.TotalSummoningLeadership);
            Inventory.Inv.ReCalcStats();
        }
        Assert.Contains("Leadership 200 ([00FF00]" + (leadership + 60) + "[FFFFFF])", Ui.Text("Inventory/CharacterSheet"));

        // Taken off, the stats go back.
        Run("drag StatSlotArmour/Shield Backpack0", "drag StatSlotWeapon/Sword Backpack3");
        Assert.Equal((health, attack, magic, leadership, summoning),
            (player.MaxHealth, player.totalPhysicalDamage, player.totalMagicDamage, player.Leadership, player.TotalSummoningLeadership));
        Assert.Equal(physical, player.currentPhysicalDefence, 4);
        Assert.Contains("Leadership 200 ([00FF00]" + leadership + "[FFFFFF])", Ui.Text("Inventory/CharacterSheet"));
    }

    [Fact]
    public void Drops_on_the_wrong_kind_of_slot_or_a_full_one_go_back()
    {
        Start();
        foreach (string line in new[] { "drag Backpack0/Shield StatSlotWeapon", "drag Backpack0/Shield DeployedArmySlot1",
            "drag Backpack0/Shield Backpack1", "drag Backpack1/ArcherIcon StatSlotArmour", "drag Backpack1/ArcherIcon DeployedArmySlot0" })
            Run(line);
        Assert.Same(Ui.Obj("Backpack0"), Ui.In("Backpack0").transform.parent.gameObject);
        Assert.Equal("Shield", Ui.In("Backpack0").name);
        Assert.Equal("ArcherIcon", Ui.In("Backpack1").name);
        Assert.Same(Ui.Obj("Backpack1"), Ui.In("Backpack1").transform.parent.gameObject);
        Assert.Equal("KnightIcon", Ui.In("DeployedArmySlot0").name);
        Assert.Null(Ui.In("StatSlotWeapon"));
        Assert.Null(Ui.In("StatSlotArmour"));
        Assert.False(Ui.In("DeployedArmySlot1"));
        Assert.Equal(new[] { "Knight" }, Party.party.Armies.Select(a => a.name));
    }

    [Fact]
    public void Armies_deploy_within_leadership_and_never_change_in_combat()
    {
        Start();
        Draggable archers = Ui.In("Backpack1");
        archers.ChangeStacks(14); // 266 / 20 = 13
        Run("drag Backpack1/ArcherIcon DeployedArmySlot1");
        Assert.Equal("Not enough leadership! You can lead 13 of these.", Ui.Text("HelpBox"));
        Assert.Same(archers, Ui.In("Backpack1"));
        Assert.DoesNotContain(Party.party.Armies, a => a.name == "Archer");

        archers.ChangeStacks(13);
        Party.party.SetInCombat(true);
        Run("drag Backpack1/ArcherIcon DeployedArmySlot1");
        Assert.Equal("Cannot change armies while in combat!", Ui.Text("HelpBox"));
        Assert.Same(archers, Ui.In("Backpack1"));
        Run("drag DeployedArmySlot0/KnightIcon Backpack5");
        Assert.Equal("KnightIcon", Ui.In("DeployedArmySlot0").name);
        Assert.Contains(Party.party.Armies, a => a.name == "Knight");

        Party.party.SetInCombat(false);
        Run("drag Backpack1/ArcherIcon DeployedArmySlot1");
        GameObject army = Party.party.Armies.Single(a => a.name == "Archer");
        Assert.Equal(13, army.GetComponent<CombatStats>().units);
        Assert.Same(army, archers.ArmyInstance);
        // Losses show on the icon.
        army.GetComponent<CombatStats>().ChangeUnits(9);
        Assert.Equal("9", archers.stacksLabel.text);
    }

    /// <summary>
    /// Knights from the shop into the second army slot while the scene's 3 knights are deployed:
    /// whatever the game makes of it (refused, or one bigger army), the deployed icons show the
    /// units the party leads, before and after an icon is taken out again.
    /// </summary>
    [Fact]
    public void A_second_icon_of_a_deployed_army_joins_that_army_and_its_icon()
    {
        Start();
        int Led() => Party.party.Armies.Where(a => a && a.name == "Knight").Sum(a => a.GetComponent<CombatStats>().units);
        Run("click Shop", "drag ChestSlot0/KnightIcon DeployedArmySlot1", "call Inventory AcceptExchange", "call Inventory CloseInventory", "wait 0.1");
        Assert.False(Ui.In("DeployedArmySlot1"));
        Assert.Equal(8, Led()); // the exchange offered only what leadership leaves room for: 266 / 30 - 3
        Assert.Equal(Led(), Ui.In("DeployedArmySlot0").stacks);
        Run("drag DeployedArmySlot0/KnightIcon Backpack5", "wait 0.1");
        Assert.Equal(0, Led());
    }

    [Fact]
    public void Selling_pays_in_a_shop_only_and_takes_a_deployed_army_away()
    {
        Start();
        Run("click Chest", "drag Backpack0/Shield ChestSlot7");
        Assert.Equal("Shield", Ui.In("ChestSlot7").name);
        Assert.Equal(0.5f, Ui.In("ChestSlot7").transform.localScale.x);
        Assert.Equal(1000, Inventory.Inv.Gold);
        Run("call Inventory CloseInventory", "wait 0.1");

        Run("click Shop");
        GameObject knights = Ui.Obj("Knight");
        Run("drag DeployedArmySlot0/KnightIcon ChestSlot7", "wait 0.1");
        Assert.Equal(1090, Inventory.Inv.Gold); // 3 knights at 30
        Assert.Equal("Sold for 90 gold", Ui.Text("HelpBox"));
        Assert.False(knights);
        Assert.Empty(Party.party.Armies);
        Run("call ChestSlot7/KnightIcon OnTooltip true");
        Assert.Equal("KnightIcon\nUnits 3\nPrice 30 each", Ui.Tooltip);
    }

    [Fact]
    public void A_quest_pays_once_when_its_kills_are_reached()
    {
        Start();
        QuestManager.Quest sewers = QuestManager.qm.Quests[1];
        QuestManager.qm.KilledForQuest(1);
        Assert.False(sewers.completed);
        Assert.Equal(1000, Inventory.Inv.Gold);
        QuestManager.qm.KilledForQuest(1);
        Assert.True(sewers.completed);
        Assert.Equal(1400, Inventory.Inv.Gold);
        Assert.Equal(200f, player.experience);
        Assert.Equal("Clean the sewers! Complete!\n+200 Exp +400 Gold", Ui.Text("HelpBox"));
        QuestManager.qm.KilledForQuest(1);
        Run("click QuestGiver/QuestButton", "click QuestGiver/QuestButton"); // quest 0 pays 10 once
        Assert.Equal(1410, Inventory.Inv.Gold);
        Assert.Equal(230f, player.experience);
        Assert.Equal("3/2", Ui.Text("QuestCount"));
    }
}
