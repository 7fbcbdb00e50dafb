// Starts the game on the Unity stand-in and plays as a player would: from the title, the play button,
// the chosen level's button on the level select map, then two taps that swap neighbouring tiles.
// Usage: dotnet run --project example [level]
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int level = args.Length > 0 ? int.Parse(args[0]) : 1;
        Host.Reset();
        using var server = new GameServer(5, 11);
        Scene.Build(server.Url);
        if (level > 1) PlayerPrefs.SetInt("LevelReached", level);   // a saved game that has reached the level

        Host.Run(12);                                  // title: intro, music, menu
        Host.Tap(GameObject.Find("PlayButton"));
        Host.Run(3);                                   // level select map
        Host.Tap(Player.LevelButton(level));
        for (int i = 0; i < 600 && !GameBoard.gameStarted; i++) Host.Step(1 / 30f);   // the level loads
        Host.Run(1);                                   // the board settles
        for (int i = 0; i < 5 && HintManager.GlobalHintObject; i++)   // tutorial hints: a tap closes each
        {
            Host.Tap(HintManager.GlobalHintObject);
            Host.Run(1);
        }
        Player.Swap();
        Host.Run(5);

        Console.WriteLine("Level: " + Player.Counter("Level") + "   Score: " + Player.Counter("Score") + "   Time: " + Player.Counter("Time"));
        return Host.Errors.Count == 0 ? 0 : 1;
    }
}

// What a player sees and does on screen.
public static class Player
{
    public static string Counter(string name) => ((exSpriteFont)GameObject.Find(name).GetComponent(typeof(exSpriteFont))).text;

    public static GameObject LevelButton(int level)
    {
        foreach (Transform t in GameObject.Find("Map").transform)
        {
            var number = (exSpriteFont)t.GetComponent(typeof(exSpriteFont));
            if (number && number.text == level.ToString()) return t.gameObject;
        }
        return null;
    }

    public static void TapCell(int x, int y)
    {
        var p = Host.ScreenPoint(GameBoard.getRenderPosition(x, y));
        Host.Mouse(p.x, p.y, true); Host.Step(1 / 30f);
        Host.Mouse(p.x, p.y, false); Host.Step(1 / 30f);
    }

    /// <summary>Finds two neighbouring gems whose swap lines up three of a kind, and taps them.</summary>
    public static bool Swap()
    {
        for (int x = 0; x < GameBoard.levelWidth; x++)
            for (int y = 0; y < GameBoard.levelHeight; y++)
                foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
                    if (Matches(x, y, x + dx, y + dy))
                    {
                        TapCell(x, y);
                        TapCell(x + dx, y + dy);
                        return true;
                    }
        return false;
    }

    static int Id(int x, int y, int ax, int ay, int bx, int by)
    {
        if (x < 0 || y < 0 || x >= GameBoard.levelWidth || y >= GameBoard.levelHeight) return -1;
        if (x == ax && y == ay) (x, y) = (bx, by); else if (x == bx && y == by) (x, y) = (ax, ay);
        if (GameBoard.lockedCells[x, y] || GameBoard.frozenCells[x, y] || GameBoard.cellLife[x, y] > 0) return -2;
        int id = GameBoard.gameBoardId[x, y];
        return id < 0 || id >= GameBoard.COLLECT_GEM ? -3 : id;
    }

    static bool Matches(int ax, int ay, int bx, int by)
    {
        if (Id(ax, ay, -9, -9, -9, -9) < 0 || Id(bx, by, -9, -9, -9, -9) < 0) return false;
        foreach (var (cx, cy) in new[] { (ax, ay), (bx, by) })
        {
            int id = Id(cx, cy, ax, ay, bx, by);
            foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
            {
                int run = 1;
                for (int k = 1; Id(cx + dx * k, cy + dy * k, ax, ay, bx, by) == id; k++) run++;
                for (int k = 1; Id(cx - dx * k, cy - dy * k, ax, ay, bx, by) == id; k++) run++;
                if (run >= 3) return true;
            }
        }
        return false;
    }
}
