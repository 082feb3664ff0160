using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's UI (scenes 1 and 2), built in code as the editor would have saved it, and linked by
/// WFinish (Scenes.Level.cs) to the world. "UI Root" (HUD, quest and info windows, menu with the save,
/// load and settings panels) and "Inventory" (the inventory window) are kept across loads, as the
/// kept Godject, Player1 and Inventory point at them; they and the prefabs are built on the first
/// build only. "LevelHud" (minimap, time bar) goes with its scene. Played with typed lines, e.g.:
///   key Escape (or click MenuButton) shows the menu, click SaveButton (LoadButton, SettingsButton)
///   its panel; set SavePanel/Slot2 true; call SavePanel OnSave;
///   set LoadPanel/Slot2 true; call LoadPanel OnLoad; set DifficultySlider 0.75; call DifficultySlider
///   OnDifficultyChange; set Graphics/1 true; call Graphics OnApplyGraphics; set MusicSlider 0.3;
///   call Sound OnMusicChange (OnSoundChange); click QuitButton;
///   key I (or click InventoryButton) shows/hides the inventory; click Chest; drag ChestSlot2/Sword
///   Backpack3; set ExchangeScrollBar 0.5; call Inventory OnScrollBarChange; call Inventory
///   AcceptExchange; call Inventory CloseInventory; drag Backpack1/ArcherIcon DeployedArmySlot1;
///   click Ghoul(Clone)/HUD/EnemyPanel/TankIt; call Knight/HUD/PartyPanel/Special OnTooltip true;
///   call MiniMapToggle HideMiniMap; key Q (slow time); key F1 (help); show TimeBar UISlider.value.
/// </summary>
static partial class Scenes
{
    static GameObject uRoot;
    static Inventory uInventory;
    static HelpBox uHelp;
    /// <summary>HUD panel prefabs for AddUnitPanel: an enemy's (TankIt, Weaken, Summon) and a party unit's (Purge, Special).</summary>
    static GameObject uEnemyPanel, uPartyPanel;

    static void BuildLevelUi()
    {
        if (!uRoot)
        {
            uEnemyPanel = UHudPanel("EnemyPanel", typeof(TankIt), typeof(Weaken), typeof(Summon));
            uPartyPanel = UHudPanel("PartyPanel", typeof(Purge), typeof(Special));
            uRoot = UKeptUi();
            Object.DontDestroyOnLoad(uRoot);
        }
        if (!uInventory) uInventory = UInventory();

        Transform hud = UNode("LevelHud", null).transform;
        GameObject map = UNode("MiniMap", hud);
        UNode("MiniMapToggle", hud).AddComponent<ToggleMiniMap>().MiniMap = map;
        UAdd<UISlider>("TimeBar", hud).gameObject.AddComponent<UpdateTimeProgress>();
        UButton("SlowTimeButton", hud, "Slow time", null, KeyCode.Q).slowTime = 0.25f;
    }

    /// <summary>A unit's HUD panel: bars, units, floating text and the buttons (AddUnitPanel finds them by name).</summary>
    static GameObject UHudPanel(string name, params System.Type[] buttons)
    {
        Transform p = UNode(name, null).transform;
        UAdd<UISlider>("HealthBar", p);
        UISlider shield = UAdd<UISlider>("ShieldBar", p);
        shield.value = 0;
        shield.gameObject.SetActive(false);
        ULabel("Units", p, "1");
        UAdd<HUDText>("HUDText", p);
        foreach (System.Type type in buttons)
        {
            Component button = UNode(type.Name, p, type.Name).AddComponent(type);
            if (button is Summon summon) summon.label = ULabel("Queued", summon.transform, "");
        }
        Engine.MarkPrefab(p.gameObject);
        return p.gameObject;
    }

    /// <summary>"UI Root": what the kept objects find or hold, and the menu.</summary>
    static GameObject UKeptUi()
    {
        Transform root = UNode("UI Root", null).transform;
        UAdd<UITooltip>("Tooltip", root).gameObject.AddComponent<UILabel>();
        UAdd<UISlider>("ExperienceBar", root).value = 0;
        uHelp = UNode("HelpBox", root, "").AddComponent<HelpBox>();

        // The quest window; QuestManager finds its parts by name at Start, so all start active.
        GameObject quest = UNode("Window 1 (Interaction)", root);
        Transform table = UAdd<UITableExtended>("QuestContainer", quest.transform).transform;
        foreach (string label in new[] { "TitleLabel", "QuestDescription", "SimpleQuestText", "QuestCount", "TheReward" })
            ULabel(label, table, "");
        UButton("QuestClose", quest.transform, "Close", quest);
        ULabel("QuestCompleteMessage", root, "Quest Complete!");

        GameObject info = UNode("InfoScreen", root);
        ULabel("InfoLabel", info.transform, "");
        UButton("InfoClose", info.transform, "Close", info);
        info.SetActive(false);
        UButton("HelpButton", root, "Help", null, KeyCode.F1).info = 1;
        UButton("CreditsButton", root, "Credits", null, KeyCode.F2).info = 2;
        UButton("InventoryButton", root, "Inventory", null, KeyCode.I).inventory = true;

        // The menu: save, load, settings, quit.
        GameObject menu = UNode("GameMenu", root);
        UButton("MenuButton", root, "Menu", menu, KeyCode.Escape);
        Transform save = UMenuPanel("SavePanel", menu);
        save.gameObject.AddComponent<SettingsSave>().statusLabel = USlots(save, "SaveGameToggle", "SaveSlot", 2, "SaveStatus");
        Transform load = UMenuPanel("LoadPanel", menu);
        load.gameObject.AddComponent<SettingsLoad>().statusLabel = USlots(load, "LoadGameToggle", "LoadSlot", 3, "LoadStatus");

        Transform settings = UMenuPanel("SettingsPanel", menu);
        UISlider difficulty = UAdd<UISlider>("DifficultySlider", settings);
        difficulty.gameObject.AddComponent<SettingsDifficulty>().difficultySlider = difficulty;
        Transform graphics = UAdd<SettingGraphics>("Graphics", settings).transform;
        for (int q = 0; q <= 5; q++)
        {
            UIToggle toggle = UAdd<UIToggle>(q.ToString(), graphics, null, "GraphicsQualityToggle");
            toggle.group = 1;
            toggle.value = q == QualitySettings.GetQualityLevel();
        }
        SoundSettings sound = UAdd<SoundSettings>("Sound", settings);
        sound.MusicSlider = UAdd<UISlider>("MusicSlider", sound.transform);
        sound.SoundSlider = UAdd<UISlider>("SoundSlider", sound.transform);
        foreach (Transform panel in new[] { save, load, settings }) panel.gameObject.SetActive(false);
        UNode("QuitButton", menu.transform, "Exit game").AddComponent<Quit>();
        menu.SetActive(false);
        return root.gameObject;
    }

    /// <summary>A menu panel, shown and hidden by its button ("SavePanel" by "SaveButton").</summary>
    static Transform UMenuPanel(string name, GameObject menu)
    {
        GameObject panel = UNode(name, menu.transform);
        UButton(name.Replace("Panel", "Button"), menu.transform, name.Replace("Panel", ""), panel);
        return panel.transform;
    }

    /// <summary>Toggles Slot1..Slot3 (the file names), each with a label of the same name, and the status label.</summary>
    static UILabel USlots(Transform panel, string toggleTag, string labelTag, int group, string status)
    {
        foreach (string slot in SaveSlots)
        {
            UIToggle toggle = UAdd<UIToggle>(slot, panel, null, toggleTag);
            toggle.group = group;
            toggle.value = slot == SaveSlots[0];
            UNode(slot, toggle.transform, "--Empty--", labelTag);
        }
        return ULabel(status, panel, "");
    }

    /// <summary>
    /// "Inventory": gold, sheet, slots (backpack, stats, deployed armies), the exchange window, the
    /// loading screen, the item and army icon prefabs and the chest window prefab, with a shield and
    /// archers in the backpack and the scene's knights deployed.
    /// </summary>
    static Inventory UInventory()
    {
        Transform t = UNode("Inventory", null).transform;
        Inventory inv = t.gameObject.AddComponent<Inventory>();
        inv.goldLabel = ULabel("Gold", t, inv.Gold.ToString());
        inv.CharacterSheet = ULabel("CharacterSheet", t, "");
        inv.helpBox = ULabel("InventoryHelp", t, "");
        inv.helpBoxscript = uHelp;
        for (int i = 0; i < 8; i++) USlot("Backpack" + i, t, "Backpack", Draggable.Slot.Any);
        foreach (Draggable.Slot kind in new[] { Draggable.Slot.Weapon, Draggable.Slot.Armour, Draggable.Slot.Helmet, Draggable.Slot.Ring })
            USlot("StatSlot" + kind, t, "StatSlot", kind);
        for (int i = 0; i < 3; i++) USlot("DeployedArmySlot" + i, t, "DeployedArmySlot", Draggable.Slot.Army);
        inv.tempSlot = USlot("TempSlot", t, null, Draggable.Slot.Any);

        GameObject ex = inv.Exchange = UNode("Exchange", t);
        inv.CostOfOneLabel = ULabel("CostOfOne", ex.transform, "");
        inv.AvailableLabel = ULabel("Available", ex.transform, "");
        inv.TotalCostLabel = ULabel("TotalCost", ex.transform, "");
        inv.NumberBuyingLabel = ULabel("NumberBuying", ex.transform, "");
        inv.exchangeScrollBar = UAdd<UIScrollBar>("ExchangeScrollBar", ex.transform);
        inv.itemIcon = UAdd<UISprite>("ItemIcon", ex.transform);
        UButton("ExchangeCancel", ex.transform, "Cancel", ex);
        ex.SetActive(false);
        inv.LoadingScreen = UNode("LoadingScreen", t, "Loading...");
        inv.LoadingScreen.SetActive(false);
        UButton("InventoryClose", t, "Close", null).inventory = true;

        inv.Items = new List<GameObject> {
            UIcon("Sword", Draggable.Slot.Weapon, 50, null, CharStats.Identifier.Attack, 10),
            UIcon("Shield", Draggable.Slot.Armour, 40, null, CharStats.Identifier.Physical_Defense, 25, CharStats.Identifier.Health, 50),
            UIcon("Ring", Draggable.Slot.Ring, 100, null, CharStats.Identifier.Magic, 15, CharStats.Identifier.Leadership, 60),
        };
        inv.ArmyIcons = new List<GameObject> {
            UIcon("KnightIcon", Draggable.Slot.Army, 30, WorldPrefab("Knight")),
            UIcon("ArcherIcon", Draggable.Slot.Army, 20, WorldPrefab("Archer")),
        };

        Transform chest = UNode("ChestWindow", null).transform;
        ULabel("SlotType", chest, "Chest");
        for (int i = 0; i < 12; i++) USlot("ChestSlot" + i, chest, "ChestContainer", Draggable.Slot.Any);
        Engine.MarkPrefab(chest.gameObject);
        inv.ChestPrefab = chest.gameObject;

        UPut(inv, inv.Items[1], "Backpack0", 1);
        UPut(inv, inv.ArmyIcons[1], "Backpack1", 3);
        GameObject knight = World("Knight");
        if (knight)
        {
            Draggable icon = UPut(inv, inv.ArmyIcons[0], "DeployedArmySlot0", knight.GetComponent<CombatStats>().units);
            icon.ArmyInstance = knight;
            knight.GetComponent<CombatStats>().charIcon = icon.gameObject;
        }
        return inv;
    }

    static GameObject USlot(string name, Transform parent, string tag, Draggable.Slot kind)
    {
        ContainerSlot slot = UAdd<ContainerSlot>(name, parent, null, tag);
        slot.slot = kind;
        return slot.gameObject;
    }

    /// <summary>An icon prefab (item with stats given as id, amount pairs, or army), saved as itself.</summary>
    static GameObject UIcon(string name, Draggable.Slot kind, int price, GameObject army, params object[] stats)
    {
        GameObject go = UNode(name, null);
        go.AddComponent<UISprite>().spriteName = name;
        Draggable d = go.AddComponent<Draggable>();
        d.slot = kind;
        d.priceOfOne = price;
        d.ArmyPrefab = army;
        d.stacksLabel = ULabel("Stacks", go.transform, "1");
        for (int i = 0; i < stats.Length; i += 2)
            d.baseStats.Add(new CharStats { id = (CharStats.Identifier)stats[i], amount = (int)stats[i + 1] });
        SaveThis save = go.AddComponent<SaveThis>();
        save.prefab = go;
        save.prefabName = name;
        Engine.MarkPrefab(go);
        return go;
    }

    /// <summary>An icon of that prefab put in an inventory slot.</summary>
    static Draggable UPut(Inventory inv, GameObject prefab, string slotName, int stacks)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.name = prefab.name;
        ContainerSlot slot = inv.transform.Find(slotName).GetComponent<ContainerSlot>();
        go.transform.parent = slot.transform;
        Draggable d = go.GetComponent<Draggable>();
        d.stacks = stacks;
        d.autoInit = true;
        slot.draggable = d;
        return d;
    }

    // ---- small helpers ----

    /// <summary>A UI object; with a text it carries a UILabel showing it.</summary>
    static GameObject UNode(string name, Transform parent, string text = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent) go.transform.parent = parent;
        if (text != null) go.AddComponent<UILabel>().text = text;
        if (tag != null) go.tag = tag;
        return go;
    }

    static T UAdd<T>(string name, Transform parent, string text = null, string tag = null) where T : Component
        => UNode(name, parent, text, tag).AddComponent<T>();

    static UILabel ULabel(string name, Transform parent, string text) => UNode(name, parent, text).GetComponent<UILabel>();

    static ExampleButton UButton(string name, Transform parent, string text, GameObject target, KeyCode key = KeyCode.None)
    {
        ExampleButton b = UAdd<ExampleButton>(name, parent, text);
        b.target = target;
        b.key = key;
        return b;
    }
}

/// <summary>
/// What the NGUI buttons of the example's UI do with the plug-in's own components (UIButtonActivate,
/// UIKeyBinding, an event delegate): a click, or its key, shows or hides the target (the inventory,
/// closing an open chest), opens an info screen, or toggles slow time ("Q" in the game's help).
/// </summary>
public class ExampleButton : MonoBehaviour
{
    public GameObject target;
    public KeyCode key = KeyCode.None;
    public bool inventory;
    public int info = -1;
    public float slowTime;

    void Update()
    {
        if (key != KeyCode.None && Input.GetKeyDown(key)) OnClick();
    }

    void OnClick()
    {
        if (slowTime > 0) Time.timeScale = Time.timeScale < 1 ? 1 : slowTime;
        if (info >= 0) QuestManager.qm.OpenInfo(info);
        GameObject t = inventory && Inventory.Inv ? Inventory.Inv.gameObject : target;
        if (!t) return;
        if (inventory && t.activeSelf) Inventory.Inv.CloseInventory();
        t.SetActive(!t.activeSelf);
    }
}
