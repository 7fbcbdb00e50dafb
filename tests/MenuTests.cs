/*
 * Drives the title, level select, pause, options, help, credits and completion screens through the
 * Play and Host helpers. Every test starts from Play.Title, Play.Level or Play.CompleteLevel, some
 * with a callback that first seeds PlayerPrefs or a Globals flag. It then taps objects found by
 * name, presses keys by name and advances simulated time with Host.Run, Host.Step or Play.Until.
 * Assertions read MainGame and GameBoard statics, PlayerPrefs, found objects and log lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 3, 4, 8, 9, 10, 11 and 15: the screens MainGame joins, reached by taps and keys.
public class MenuTests
{
    /// <summary>
    /// Looks the object up by name at the moment of the tap, so its screen must already exist;
    /// tests holding a reference, such as a level button, call Host.Tap directly.
    /// </summary>
    static void Tap(string name) { Host.Tap(GameObject.Find(name)); }

    [Fact]
    public void TitleReadsSavedPreferencesAndStartsItsMusic()
    {
        // TimedMode and TipsEnabled are never set here, and the stub's GetInt gives 0 for a
        // missing key, so the later assertions that they read 1 show the title writes them, while
        // the seeded SFXEnabled 0 is kept.
        Play.Title(before: () =>
        {
            PlayerPrefs.SetInt("SFXEnabled", 0);
            PlayerPrefs.SetInt("LevelReached", 7);
            PlayerPrefs.SetInt("SelectedLevel", 5);
        });
        Assert.True(MainGame.MusicEnabled);
        Assert.False(MainGame.SFXEnabled);
        Assert.Equal(1, PlayerPrefs.GetInt("TimedMode"));
        Assert.Equal(1, PlayerPrefs.GetInt("TipsEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("SFXEnabled"));
        Assert.Equal(7, MainGame.MaxLevel);
        Assert.Equal(5, MainGame.NextLevel);
        // BackgroundID serves as the screen marker across these tests: 20 on the title, 19 on the
        // level select, 21 after the final level, 22 in the credits, 23 in the options and 25 for
        // the lite upsell.
        Assert.Equal(20, MainGame.BackgroundID);
        Assert.Equal(0f, Play.Get<Fader>("Main Camera").TargetAlpha);
        Assert.True(MusicScript.staticAudio.isPlaying);
        Assert.True(MusicScript.staticAudio.loop);
        Play.NoErrors();
    }

    [Fact]
    public void LevelSelectPlacesANumberedButtonPerUnlockedLevel()
    {
        Play.Title(before: () => { PlayerPrefs.SetInt("LevelReached", 3); PlayerPrefs.SetInt("SelectedLevel", 3); });
        Tap("PlayButton");
        Host.Run(3);
        Assert.Equal(19, MainGame.BackgroundID);
        var buttons = GameObject.Find("Map").transform.Cast<Transform>().Where(t => t.GetComponent(typeof(LevelSelectButtonText))).ToList();
        // With LevelReached 3, all 100 map slots get a text label, but only 3 carry a
        // LevelSelectButton, one per unlocked level.
        Assert.Equal(100, buttons.Count);
        Assert.Equal(3, buttons.Count(t => t.GetComponent(typeof(LevelSelectButton))));
        Assert.Equal("3", ((exSpriteFont)Player.LevelButton(3).GetComponent(typeof(exSpriteFont))).text);
        Assert.Equal("Level 3", Play.Get<exSpriteFont>("LevelText").text);
        Assert.True(Play.Get<LevselectGenerate>("LevelSelect(Clone)").Sparkle);
        var pulse = Player.LevelButton(3).transform.localScale.x;
        Host.Run(0.1f);
        // Level 3 is the seeded SelectedLevel; its scale changes within 0.1 seconds, so that
        // button pulses.
        Assert.NotEqual(pulse, Player.LevelButton(3).transform.localScale.x);
        Host.Tap(Player.LevelButton(4));   // locked
        Host.Run(2);
        // Level 4 lies past LevelReached 3, so the tap starts nothing and the level select stays
        // up.
        Assert.False(MainGame.alreadystarted);
        Assert.Equal(19, MainGame.BackgroundID);
        Play.NoErrors();
    }

    [Fact]
    public void OnlyTheFirstLevelButtonTappedStartsItsLevel()
    {
        Play.Title(before: () => PlayerPrefs.SetInt("LevelReached", 3));
        Tap("PlayButton");
        Host.Run(3);
        var second = Player.LevelButton(2);
        Host.Tap(Player.LevelButton(3));
        Host.Tap(second);   // within the button's delay
        Host.Run(0.6f);
        Host.Tap(second);
        Play.Until(() => GameBoard.gameStarted);
        Assert.Equal(3, GameBoard.level);
        // Exactly one "Goals: Match" line means only the tap on level 3 loaded a level; neither
        // tap on level 2 did.
        Assert.Equal(1, Host.Log.Count(l => l.StartsWith("Goals: Match")));
    }

    [Fact]
    public void EscapeLeavesTheLevelSelectForTheTitle()
    {
        Play.Title();
        Tap("PlayButton");
        Host.Run(3);
        Host.PressKey("escape");
        Host.Run(2);
        Assert.Null(GameObject.Find("LevelSelect(Clone)"));
        Assert.Equal(20, MainGame.BackgroundID);
        // Escape here goes back to the title instead of quitting, unlike escape on the title
        // itself.
        Assert.False(Host.Quit);
    }

    [Fact]
    public void EscapeOnTheTitleQuits()
    {
        Play.Title();
        Host.PressKey("escape");
        Host.Run(2);
        Assert.True(Host.Quit);
    }

    [Fact]
    public void LevelCompleteOkGoesBackToTheLevelSelect()
    {
        Play.CompleteLevel();
        // The found object converts to false while it is missing, so this waits until the level
        // select is back.
        Play.Until(() => GameObject.Find("LevelSelect(Clone)"));
        Assert.Null(GameObject.Find("LevelComplete(Clone)"));
        Assert.False(MainGame.inLevelComplete);
        Play.NoErrors();
    }

    [Fact]
    public void LevelCompleteOkInTheLiteVersionShowsTheUpsell()
    {
        Play.CompleteLevel(() => Play.Get<Globals>("Globals")._LiteVersion = true);
        Play.Until(() => MainGame.BackgroundID == 25);
        Assert.Null(GameObject.Find("LevelSelect(Clone)"));
        Play.NoErrors();
    }

    [Fact]
    public void ClosingTheFinalLevelCompletesTheGame()
    {
        Play.Title();
        MainGame.completedLevel = MainGame.FinalLevel;
        // Marking the final level as just completed and running LevelCompleteClosed directly skips
        // playing; the wait ends on background 21 with track 13.
        Play.Main.StartCoroutine(Play.Main.LevelCompleteClosed());
        Play.Until(() => MainGame.BackgroundID == 21 && MainGame.playingtrack == 13);
    }

    [Fact]
    public void GameCompleteLeadsToCreditsThenTheTitle()
    {
        Play.Title();
        Play.Main.StartCoroutine(Play.Main.GameCompleted());
        Play.Until(() => GameObject.Find("GameCompleteScreen"));
        Host.Run(1);
        Play.Ok("GameCompleteScreen");
        Play.Until(() => GameObject.Find("CreditsScreen"));
        Host.Run(1);
        Play.Ok("CreditsScreen");
        Play.Until(() => MainGame.BackgroundID == 20 && !MainGame.isInDialog());
        Play.NoErrors();
    }

    [Fact]
    public void CreditsScrollUntilClosed()
    {
        Play.Title();
        Tap("CreditsButton");
        Play.Until(() => GameObject.Find("CreditsScreen"));
        Assert.Equal(22, MainGame.BackgroundID);
        float y = GameObject.Find("CreditsText").transform.position.y;
        Host.Run(7);
        Assert.True(GameObject.Find("CreditsText").transform.position.y > y);
        Assert.StartsWith("Producer/Designer:", Play.Get<TextMesh>("CreditsText").text);
        Play.Ok("CreditsScreen");
        Play.Until(() => MainGame.BackgroundID == 20 && !MainGame.isInDialog());
        Play.NoErrors();
    }

    [Fact]
    public void OptionTogglesAreSavedAndApplied()
    {
        Play.Title();
        Tap("OptionsButton");
        Play.Until(() => GameObject.Find("OptionsScreen"));
        Host.Run(1);
        Assert.Equal(23, MainGame.BackgroundID);
        foreach (var pref in new[] { "MusicEnabled", "SFXEnabled", "TipsEnabled", "TimedMode", "TabletEnabled" })
        {
            Tap(pref + "Toggle");
            Host.Run(0.5f);
            // One tap on each toggle must leave its preference at 0; the next assertion shows that
            // turning off TabletEnabled also clears Globals.isTablet.
            Assert.Equal(0, PlayerPrefs.GetInt(pref));
        }
        Assert.False(MainGame.MusicEnabled || MainGame.SFXEnabled || MainGame.TipsEnabled || MainGame.TimedMode || Globals.isTablet);
        Assert.False(MusicScript.staticAudio.isPlaying);
        Play.Ok("OptionsScreen");
        Play.Until(() => MainGame.BackgroundID == 20 && !MainGame.isInDialog());
        Play.NoErrors();
    }

    [Fact]
    public void OptionsFromThePauseMenuReturnDimmedUnderIt()
    {
        Play.Level(201);
        int levelBackground = MainGame.BackgroundID;
        Host.PressKey("escape");
        Host.Run(2);
        Tap("ViewOptionsButton");
        Play.Until(() => GameObject.Find("OptionsScreen"));
        Host.Run(1);
        Play.Ok("OptionsScreen");
        // The wait ends either when no dialog is open or when the level's background and the 0.25
        // dim are back; the assertions below then demand the latter, with the pause menu still up.
        Play.Until(() => !MainGame.isInDialog() || MainGame.BackgroundID == levelBackground && Play.Get<Fader>("Main Camera").TargetAlpha == 0.25f);
        Assert.Equal(levelBackground, MainGame.BackgroundID);
        Assert.Equal(0.25f, Play.Get<Fader>("Main Camera").TargetAlpha);
        Assert.True(MainGame.inPauseMenu);
        Play.NoErrors();
    }

    [Fact]
    public void EscapeInALevelPausesAndResumeContinues()
    {
        Play.Level(201);
        Host.PressKey("escape");
        Host.Run(2);
        Assert.True(GameBoard.gamePaused);
        Assert.True(MainGame.inPauseMenu);
        Tap("ResumeGameButton");
        Host.Run(1);
        Assert.False(GameBoard.gamePaused);
        Assert.False(MainGame.inPauseMenu);
        // The stub's GetKeyDown(KeyCode) compares the lower-cased enum name, so "menu" counts as
        // KeyCode.Menu; one 1/30 s step is enough to reopen the pause menu.
        Host.PressKey("menu");
        Host.Step(1 / 30f);
        Assert.True(MainGame.inPauseMenu);
        Play.NoErrors();
    }

    [Fact]
    public void RestartFromThePauseMenuLoadsTheLevelAgain()
    {
        Play.Level(201);
        Host.PressKey("escape");
        Host.Run(2);
        Tap("RestartButton");
        // The first "Goals: " line came from the first load of level 201, so a second one marks
        // the reload.
        Play.Until(() => Host.Log.Count(l => l.StartsWith("Goals: ")) == 2);
        Play.Until(() => GameBoard.gameStarted && !GameBoard.gamePaused);
        Assert.Equal(201, GameBoard.level);
        Play.NoErrors();
    }

    [Fact]
    public void HelpShowsUntilItsOk()
    {
        Play.Level(201);
        Host.PressKey("escape");
        Host.Run(2);
        Tap("ViewInstructionsButton");
        Host.Run(1);
        Assert.True(MainGame.inInstructions);
        Play.Ok("Help(Clone)");
        Host.Run(1);
        Assert.Null(GameObject.Find("Help(Clone)"));
        Assert.False(MainGame.inInstructions);
    }

    [Fact]
    public void QuitFromThePauseMenuReturnsToTheTitle()
    {
        Play.Level(201);
        Host.PressKey("escape");
        Host.Run(4);   // the pause menu slides in
        Tap("QuitButton");
        // Leaving a level through the pause menu lands on the title with the board stopped and
        // track 0, and Host.Quit stays false.
        Play.Until(() => MainGame.BackgroundID == 20 && !GameBoard.gameStarted && MainGame.playingtrack == 0);
        Assert.False(Host.Quit);
        Play.NoErrors();
    }

    [Fact]
    public void MusicFollowsTheLevelGroupAndFadesOut()
    {
        Play.Title();
        Play.Main.SetMusic(7);
        Host.Run(0.1f);
        // Level 7 selects track 2, and the "music" object exists while it plays; one second after
        // FadeMusicOut that object is gone.
        Assert.Equal(2, MainGame.playingtrack);
        Assert.True(GameObject.Find("music"));
        MusicScript.FadeMusicOut();
        Host.Run(1);
        Assert.Null(GameObject.Find("music"));
    }

    [Fact]
    public void SoundEffectsPlayOnlyWhenEnabled()
    {
        Play.Title();
        int before = MainGame._audioContext.oneShots;
        MainGame.PlaySFX(new AudioClip());
        Play.Main.PlayClick();
        Assert.Equal(before + 2, MainGame._audioContext.oneShots);
        Play.Main.ToggleSFX(false);
        MainGame.PlaySFX(new AudioClip());
        Play.Main.PlayClick();
        // With effects on, PlaySFX and PlayClick each add one to oneShots; after ToggleSFX(false)
        // the same two calls leave the count unchanged.
        Assert.Equal(before + 2, MainGame._audioContext.oneShots);
    }
}
