// Test helpers: the example's placeholder scene, reset for each test, driven as a player would.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every helper works on the static Host, PlayerPrefs and game fields, which is why the assembly
/// runs its tests one at a time.
/// </summary>
public static class Play
{
    /// <summary>A game's server address on this machine where nothing listens: the server is down.</summary>
    public const string NoServer = "http://127.0.0.1:9/GetDemoLevels.php?";

    /// <summary>A fresh scene run until the title menu is up.</summary>
    public static MainGame Title(int width = 1024, int height = 768, string serverUrl = NoServer, System.Action before = null)
    {
        Host.Reset();
        Host.SetScreen(width, height);
        var game = Scene.Build(serverUrl);
        before?.Invoke();
        // Twelve seconds of frames is the time allowed for the title to come up.
        Host.Run(12);
        return game;
    }

    /// <summary>From a fresh title: the level's button on the map (or, for a test level, its start), until the board is playable.</summary>
    public static GameBoard Level(int level)
    {
        var game = Title(before: () => { if (level > 1) PlayerPrefs.SetInt("LevelReached", level); });   // a saved game that has reached it
        // Levels above 100 are test levels with no map button, so they are started directly.
        if (level > 100) game.StartCoroutine(game.StartGameFrom(level));
        else
        {
            Host.Tap(GameObject.Find("PlayButton"));
            // Three seconds lets the level select come in before its button is tapped.
            Host.Run(3);
            Host.Tap(Player.LevelButton(level));
        }
        Until(() => GameBoard.gameStarted);
        Host.Run(1);
        return Board;
    }

    public static MainGame Main => (MainGame)GameObject.Find("MainGame").GetComponent(typeof(MainGame));

    public static T Get<T>(string name) where T : Component => (T)GameObject.Find(name).GetComponent(typeof(T));

    /// <summary>A tap on the OK button of the named dialog.</summary>
    public static void Ok(string dialog)
    {
        // Every child named OK is tapped; a dialog not found throws here.
        foreach (Transform t in GameObject.Find(dialog).transform)
            if (t.gameObject.name == "OK") Host.Tap(t.gameObject);
    }

    /// <summary>Test level 201 won from a fresh title, then the OK of its summary tapped.</summary>
    public static void CompleteLevel(System.Action before = null)
    {
        Title(before: before);
        Main.StartCoroutine(Main.StartGameFrom(201));
        Until(() => GameBoard.gameStarted);
        Host.Run(1);
        // This single swap is expected to meet level 201's goals.
        Player.TapCell(2, 0);
        Player.TapCell(2, 1);
        Until(() => GameObject.Find("LevelComplete(Clone)"));
        Host.Run(3);   // the summary slides in
        Ok("LevelComplete(Clone)");
    }

    public static GameBoard Board => (GameBoard)MainGame.gameBoard.GetComponent(typeof(GameBoard));

    public static void Until(System.Func<bool> done, float seconds = 30)
    {
        // The condition is checked before each 1/30 s step, so at most seconds × 30 frames are
        // run, for example 900 frames for the default 30 s.
        for (float t = 0; t < seconds && !done(); t += 1 / 30f) Host.Step(1 / 30f);
        // The condition is checked again so that a timeout fails with the wait named.
        Assert.True(done(), "waited " + seconds + " s");
    }

    public static void NoErrors() => Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));

    public static bool Logged(string start) => Host.Log.Any(l => l.StartsWith(start));
}
