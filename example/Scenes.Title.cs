using UnityEngine;

/// <summary>
/// The scenes, built in code as the editor would have saved them. Scene 0 is the title page
/// (this file); 1 is the game level and 2 the level behind the portal (Scenes.Level*.cs).
/// </summary>
static partial class Scenes
{
    /// <summary>The save slots; the level's save panel writes files of the same names.</summary>
    static readonly string[] TitleSlots = { "Slot1", "Slot2", "Slot3" };

    public static void Register()
    {
        Engine.RegisterScene(0, BuildTitle);
        Engine.RegisterScene(1, BuildLevel);
        Engine.RegisterScene(2, BuildPortalLevel);
    }

    /// <summary>
    /// The title page. "Controller" holds MainMenu and is kept across the load; the menus hang
    /// under "UI Root" and go with the scene. The menu buttons are NGUI buttons whose event
    /// delegate calls a method on another object, so they are played with `call`:
    ///   FirstMenu: NewGame = call Controller OnNewGame, LoadGame = call Controller OnLoadGame,
    ///              Exit = call Controller OnExit
    ///   LevelChooseMenu: Casual/Easy/Normal/Hard/Impossible = call Controller OnCasual ... OnImpossible,
    ///              Back = call Controller OnBack
    ///   LoadTab: Slot1 is on; pick another with `set LoadTab/Slot2 true`; LoadButton = call LoadTab OnLoadFromTitlePage
    /// </summary>
    static void BuildTitle()
    {
        GameObject controller = new GameObject("Controller");
        MainMenu menu = controller.AddComponent<MainMenu>();
        Transform root = new GameObject("UI Root").transform;

        GameObject first = TitleNode("FirstMenu", root, null);
        TitleNode("NewGame", first.transform, "New Game");
        TitleNode("LoadGame", first.transform, "Load");
        TitleNode("Exit", first.transform, "Exit");

        GameObject choose = TitleNode("LevelChooseMenu", root, null);
        foreach (string level in new[] { "Casual", "Easy", "Normal", "Hard", "Impossible", "Back" })
            TitleNode(level, choose.transform, level);
        choose.SetActive(false);

        GameObject loadTab = TitleNode("LoadTab", root, null);
        foreach (string slot in TitleSlots)
        {
            GameObject toggle = TitleNode(slot, loadTab.transform, null);
            toggle.tag = "LoadGameToggle";
            UIToggle t = toggle.AddComponent<UIToggle>();
            t.group = 1;
            t.value = slot == TitleSlots[0];
            GameObject label = TitleNode(slot, toggle.transform, "--Empty--");
            label.tag = "LoadSlot";
        }
        SettingsLoad load = loadTab.AddComponent<SettingsLoad>();
        load.statusLabel = TitleNode("StatusLabel", loadTab.transform, "").GetComponent<UILabel>();
        TitleNode("LoadButton", loadTab.transform, "Load");
        loadTab.SetActive(false);

        menu.FirstMenu = first;
        menu.LevelChooseMenu = choose;
        menu.LoadTab = loadTab;
    }

    /// <summary>A child object; with a text it carries a UILabel showing it.</summary>
    static GameObject TitleNode(string name, Transform parent, string text)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        if (text != null) go.AddComponent<UILabel>().text = text;
        return go;
    }
}
