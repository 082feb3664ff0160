/*
 * Drives the title page with typed lines and checks which menus are active, what PlayerPrefs
 * stores, when the engine is asked to quit and which level is loaded. Each test begins on the
 * title page that the GameTest constructor loads. The save test calls StartProgram twice on the
 * same data folder: the engine and singletons are reset, but a slot file written in one session is
 * still there for the next to read.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The title page, leaving the game, loading a saved game from the title page.</summary>
public class TitleJobTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns only active objects, so a menu that has been switched off counts as
    /// not shown.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    [Fact]
    public void NewGame_Back_and_Load_tab_switch_the_title_menus()
    {
        Run("call Controller OnNewGame");
        Assert.False(Shown("FirstMenu"));
        Assert.True(Shown("LevelChooseMenu"));
        Run("call Controller OnBack");
        Assert.True(Shown("FirstMenu"));
        Assert.False(Shown("LevelChooseMenu"));
        Run("call Controller OnLoadGame");
        Assert.False(Shown("FirstMenu"));
        Assert.True(Shown("LoadTab"));
        // The data folder starts empty, so every slot shows the placeholder text.
        Assert.Equal("--Empty--", Get<UILabel>("LoadTab/Slot1/Slot1").text);
        // Half a second on the load tab loads nothing; the program stays on level 0.
        Run("wait 0.5");
        Assert.Equal(0, Application.loadedLevel);
    }

    /// <summary>
    /// Each row is a title button, the enum value it stores and the multiplier it gives; the
    /// Impossible button stores IMPOSSIBLENOLOSS.
    /// </summary>
    [Theory]
    [InlineData("OnCasual", PrefKeys.DIFFICULTY.CASUAL, 0.5f)]
    [InlineData("OnEasy", PrefKeys.DIFFICULTY.EASY, 0.75f)]
    [InlineData("OnNormal", PrefKeys.DIFFICULTY.NORMAL, 1f)]
    [InlineData("OnHard", PrefKeys.DIFFICULTY.HARD, 1.25f)]
    [InlineData("OnImpossible", PrefKeys.DIFFICULTY.IMPOSSIBLENOLOSS, 1.75f)]
    public void difficulty_button_stores_it_and_loads_the_level(string button, PrefKeys.DIFFICULTY stored, float multiplier)
    {
        NewGame(button);
        // The -1 default tells a missing key apart from a stored value.
        Assert.Equal((int)stored, PlayerPrefs.GetInt(PrefKeys.DIFFICULTY_KEY, -1));
        Assert.Equal(multiplier, GameEventHandler.GE.GetDifficultyMultipler());
        Assert.True(Shown("Player1") && Shown("Godject"));
        Assert.False(Shown("FirstMenu") || Shown("LevelChooseMenu"));
    }

    [Theory]
    [InlineData("call Controller OnExit")]
    [InlineData("call Controller OnNewGame", "call Controller OnNormal", "wait 0.5", "click MenuButton", "click QuitButton")]
    public void Exit_and_the_Quit_button_end_the_program(params string[] lines)
    {
        // Every line but the last; in the one-line case this runs nothing, so Running is still
        // true from StartProgram.
        Run(lines[..^1]);
        Assert.True(Running);
        Assert.False(Engine.QuitRequested);
        Run(lines[^1]);
        Assert.False(Running);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void empty_slot_refuses_and_a_saved_slot_brings_the_game_back()
    {
        // No slot has been saved yet, so the load is refused and the program stays on level 0.
        Run("call Controller OnLoadGame", "call LoadTab OnLoadFromTitlePage", "wait 0.5");
        Assert.Equal("Nothing has been saved here!", Get<UILabel>("LoadTab/StatusLabel").text);
        Assert.Equal(0, Application.loadedLevel);

        // Play a game to level 2 with 1234 gold, save it to slot 2 and quit.
        StartProgram();
        NewGame();
        Inventory.Inv.SetGold(1234);
        // 450 experience is enough to reach level 2, which is checked after loading.
        Get<CombatStats>("Player1").AddExperience(450);
        Run("click MenuButton", "click SaveButton", "wait 0.1", "set SavePanel/Slot2 true", "call SavePanel OnSave", "wait 0.5");
        // The printed output is the failure message, so a failed save shows what the game printed.
        Assert.True(File.Exists(Path.Combine(DataDir, "Slot2")), Output.ToString());
        Assert.False(File.Exists(Path.Combine(DataDir, "Slot1")));

        // A new session: the title's load tab shows the slot's time; loading it brings the game back.
        StartProgram();
        Run("call Controller OnLoadGame");
        Assert.Equal("--Empty--", Get<UILabel>("LoadTab/Slot1/Slot1").text);
        Assert.NotEqual("--Empty--", Get<UILabel>("LoadTab/Slot2/Slot2").text);
        Run("set LoadTab/Slot2 true", "call LoadTab OnLoadFromTitlePage", "wait 1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(1234, Inventory.Inv.Gold);
        Assert.Equal("1234", Inventory.Inv.goldLabel.text);
        CombatStats player = Get<CombatStats>("Player1");
        Assert.Equal(2, player.charLevel);
        Assert.Equal(450f, player.experience);
        // The title page's Controller is gone once the saved level has loaded.
        Assert.False(Shown("Controller"));
    }
}
