/*
 * Drives whole levels through the Play helpers as a player would. Each test starts a fresh scene
 * at a level, makes moves by tapping cells, and steps simulated time. It then checks on-screen
 * counters, dialogs, saved preferences and log lines. Levels above 100 start straight from
 * MainGame.StartGameFrom instead of from a map button. Statics such as GameBoard.gameStarted and
 * HintManager.GlobalHintObject are read directly, so the order of waits matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 5, 6 and 7: playing a level, the timer and game over, hints. Test levels 201-208 (tests/data)
// have known boards; 203 holds the rule cases.
public class PlayTests
{
    /// <summary>
    /// The first tap is on cell (x, y), the second on (tx, ty); the tests pass cells that differ by
    /// one in a single coordinate.
    /// </summary>
    static void Swap(int x, int y, int tx, int ty) { Player.TapCell(x, y); Player.TapCell(tx, ty); }

    /// <summary>
    /// Counts log lines with the goals prefix; each level load adds one, so the time-up test reads
    /// a second line as the restart.
    /// </summary>
    static int GoalsLogged() => Host.Log.Count(l => l.StartsWith("Goals: "));

    [Fact]
    public void ASwapThatLinesUpThreeScores()
    {
        Play.Level(2);   // from its map button; its ice hints are queued and closed by taps
        // Loops because closing one hint can bring up the next queued one, as the tutorial hint
        // test checks; one frame after each tap lets the next appear.
        while (HintManager.GlobalHintObject) { Host.Tap(HintManager.GlobalHintObject); Host.Run(1); }
        Assert.Equal("0", Player.Counter("Score"));
        Assert.True(Player.Swap());
        // Gives the match two simulated seconds before the score is read again.
        Host.Run(2);
        Assert.NotEqual("0", Player.Counter("Score"));
        Play.NoErrors();
    }

    [Fact]
    public void APhonePlaysTheSmallLevels()
    {
        // An 800×480 screen; the log check below shows it picks the small-screen level set, whose
        // board is 7 wide.
        Play.Title(800, 480);
        Host.Tap(GameObject.Find("PlayButton"));
        Host.Run(3);
        Host.Tap(Player.LevelButton(1));
        Play.Until(() => GameBoard.gameStarted);
        Host.Run(1);
        while (HintManager.GlobalHintObject) { Host.Tap(HintManager.GlobalHintObject); Host.Run(1); }
        Assert.True(Play.Logged("Loading normal small-screen levels."));
        Assert.Equal(7, (int)GameBoard.loadedWidth);
        Assert.True(Player.Swap());
        Host.Run(2);
        Assert.NotEqual("0", Player.Counter("Score"));
        Play.NoErrors();
    }

    [Fact]
    public void ALevelDealsOnlyItsOwnGems()
    {
        Play.Level(206);   // gems 2-5: ids 1-4
        // Checks every cell of the 6×6 board; any id outside 1-4 fails the test.
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 6; y++)
                Assert.InRange(GameBoard.gameBoardId[x, y], 1, 4);
    }

    [Fact]
    public void ALevelStartsWithItsWholeGoal()
    {
        Play.Level(1);   // match 10 of gem type 2, the type of the match the board forces while it is built
        Assert.Equal("10", Play.Get<exSpriteFont>("TargetText0").text);
    }

    [Fact]
    public void MeetingTheGoalsCompletesTheLevel()
    {
        Play.Level(201);
        // Cells (2,0) and (2,1) are neighbours; this single swap is expected to meet all of level
        // 201's goals.
        Swap(2, 0, 2, 1);
        Play.Until(() => GameObject.Find("LevelComplete(Clone)"));
        var summary = (LevelCompleteManager)GameObject.Find("LevelComplete(Clone)").GetComponent(typeof(LevelCompleteManager));
        Assert.Equal("Level 201 Completed", summary.Title.text);
        // The patterns fix shapes, not values: time taken under ten seconds as 0:0d, and time
        // remaining of at least a minute with a bonus in brackets.
        Assert.Matches(@"^0:0\d$", summary.TimeTaken.text);
        Assert.Matches(@"^1:\d\d \(\+\d+\)$", summary.Remaining.text);
        Assert.True(int.Parse(summary.LevelScore.text) > int.Parse(Player.Counter("Score")));   // with the time bonus
        Assert.Equal("3", summary.ItemsMatched.text);
        Assert.Equal("0", summary.Matched4.text);
        // Completing 201 saves 202 as the level reached.
        Assert.Equal(202, PlayerPrefs.GetInt("LevelReached"));
        Play.NoErrors();
    }

    [Fact]
    public void TimeUpStartsTheLevelAgain()
    {
        Play.Level(202);
        // Exactly one goals line at the start; a second one below marks the restart.
        Assert.Equal(1, GoalsLogged());
        // Level 202 starts with at most three seconds left, which puts the test inside the last
        // ten seconds at once.
        Assert.Matches("^0:0[0-3]$", Player.Counter("Time"));
        int sounds = MainGame._audioContext.oneShots;
        Host.Run(1.1f);
        Assert.True(MainGame._audioContext.oneShots > sounds);   // a beep in the last ten seconds
        Assert.True(((Timer)GameObject.Find("Timer").GetComponent(typeof(Timer))).spriteID > 0);
        Assert.Equal(1 / 64f, ((Timer)GameObject.Find("Timer").GetComponent(typeof(Timer))).pixelWidth);   // its texture's own size
        // Waits for time up, then the restart's goals line, then a board that is started, not
        // cleared and not loading; only then is the new timer read.
        Play.Until(() => GameBoard.TimeUp || GameBoard.GameOver);
        Play.Until(() => GoalsLogged() == 2);
        Play.Until(() => GameBoard.gameStarted && !GameBoard.levelcleared && !GameBoard.LevelLoading);
        Assert.True(((Timer)GameObject.Find("Timer").GetComponent(typeof(Timer))).GetTimeLeft() > 1);
        Play.NoErrors();
    }

    [Fact]
    public void RelaxedModeHidesTheTimer()
    {
        Play.Title();
        PlayerPrefs.SetInt("TimedMode", 0);
        MainGame.TimedMode = false;
        var game = (MainGame)GameObject.Find("MainGame").GetComponent(typeof(MainGame));
        game.StartCoroutine(game.StartGameFrom(202));
        Play.Until(() => GameBoard.gameStarted);
        // Four seconds is past 202's three seconds or less, so a running timer would have set
        // TimeUp by now.
        Host.Run(4);
        Assert.Null(GameObject.Find("Timer"));
        Assert.NotNull(GameObject.Find("Relaxed"));
        Assert.False(GameBoard.TimeUp);
        Play.NoErrors();
    }

    [Fact]
    public void IdleBoardWobblesATileThatHasAMove()
    {
        Play.Level(201);
        bool wobbled = false;
        // Up to 90 seconds at 30 steps a second, 2700 steps, stopping at the first cell whose
        // animationLoop rises above -1.
        for (int i = 0; i < 90 * 30 && !wobbled; i++)
        {
            Host.Step(1 / 30f);
            for (int x = 0; x < 6; x++)
                for (int y = 0; y < 6; y++)
                    wobbled |= GameBoard.gameBoardScript[x, y] && GameBoard.gameBoardScript[x, y].animationLoop > -1;
        }
        Assert.True(wobbled);
    }

    [Fact]
    public void TutorialHintsShowOneAtATimeWrapped()
    {
        Play.Level(1);
        var first = HintManager.GlobalHintObject;
        Assert.True(first);
        // Level 1 keeps a second hint queued while the first one shows.
        Assert.True(HintManager.QuedObject);
        var text = ((HintManager)first.GetComponent(typeof(HintManager))).HintText.text;
        Assert.Equal("Move this egg down to match 3\nin a row.", text);
        Host.Tap(first);
        Host.Run(1);
        // A destroyed object tests false, so this shows the tapped hint is gone and the queued one
        // has taken its place.
        Assert.False(first);
        Assert.True(HintManager.GlobalHintObject);
        Assert.False(HintManager.QuedObject);
        Play.NoErrors();
    }
}
