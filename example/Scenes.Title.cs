using UnityEngine;

/// <summary>
/// The scenes, built in code as the editor would have saved them. Scene 0 is the title page
/// (this file); 1 is the game level and 2 the level behind the portal (Scenes.Level*.cs).
/// </summary>
static partial class Scenes
{
    /// <summary>The save slots; the level's save panel writes files of the same names.</summary>
    static readonly string[] SaveSlots = { "Slot1", "Slot2", "Slot3" };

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

        GameObject first = UNode("FirstMenu", root);
        UNode("NewGame", first.transform, "New Game");
        UNode("LoadGame", first.transform, "Load");
        UNode("Exit", first.transform, "Exit");

        GameObject choose = UNode("LevelChooseMenu", root);
        foreach (string level in new[] { "Casual", "Easy", "Normal", "Hard", "Impossible", "Back" })
            UNode(level, choose.transform, level);
        choose.SetActive(false);

        GameObject loadTab = UNode("LoadTab", root);
        loadTab.AddComponent<SettingsLoad>().statusLabel = USlots(loadTab.transform, "LoadGameToggle", "LoadSlot", 1, "StatusLabel");
        UNode("LoadButton", loadTab.transform, "Load");
        loadTab.SetActive(false);

        menu.FirstMenu = first;
        menu.LevelChooseMenu = choose;
        menu.LoadTab = loadTab;
    }
}
