using UnityEngine;
using Xunit;

// The rules a level rests on, on the known boards of test levels 203-205.
public class RuleTests
{
    /// <summary>
    /// Taps the first cell, then the target, and runs 3 s so the swap and any clears settle before
    /// the caller asserts.
    /// </summary>
    static void Swap(int x, int y, int tx, int ty) { Player.TapCell(x, y); Player.TapCell(tx, ty); Host.Run(3); }

    [Fact]
    public void FiveAndFourInARowAreCounted()
    {
        Play.Level(203);
        Swap(2, 6, 2, 7);
        Assert.Equal(1, GameBoard.match5count);
        Swap(6, 0, 6, 1);
        Assert.Equal(1, GameBoard.match4count);
        Play.NoErrors();
    }

    [Fact]
    public void ThreeUpAColumnAreCleared()
    {
        Play.Level(203);
        // Tile [1, 2] is the one the swap brings into column 0, where it makes three with rows 0
        // and 1. Captured before the swap, each reference reads false once its tile is destroyed.
        var column = new[] { GameBoard.gameBoard[0, 0], GameBoard.gameBoard[0, 1], GameBoard.gameBoard[1, 2] };
        Swap(0, 2, 1, 2);
        Assert.All(column, tile => Assert.False(tile));
        Assert.Equal(0, GameBoard.match4count + GameBoard.match5count);
    }

    [Fact]
    public void ASwapThatMatchesNothingSwapsBack()
    {
        Play.Level(203);
        int a = GameBoard.gameBoardId[3, 3], b = GameBoard.gameBoardId[4, 3];
        // These two tiles form no match, so both ids return to their cells and the score stays at
        // zero.
        Swap(3, 3, 4, 3);
        Assert.Equal(a, GameBoard.gameBoardId[3, 3]);
        Assert.Equal(b, GameBoard.gameBoardId[4, 3]);
        Assert.Equal("0", Player.Counter("Score"));
    }

    [Fact]
    public void AFrozenCellCannotBeSwapped()
    {
        Play.Level(203);
        var board = Play.Board;
        // The frozen cell is the swap's target; both ids must stay put.
        Assert.True(board.cellIsFrozen(5, 5));
        int a = GameBoard.gameBoardId[5, 5], b = GameBoard.gameBoardId[5, 4];
        Swap(5, 4, 5, 5);
        Assert.Equal(a, GameBoard.gameBoardId[5, 5]);
        Assert.Equal(b, GameBoard.gameBoardId[5, 4]);
    }

    [Fact]
    public void ATappedBombClearsItsNeighbours()
    {
        Play.Level(203);
        Assert.Equal(GameBoard.BONUS_BOMB, GameBoard.gameBoardId[3, 4]);
        var around = new[] { GameBoard.gameBoard[2, 4], GameBoard.gameBoard[4, 4], GameBoard.gameBoard[3, 3], GameBoard.gameBoard[3, 5] };
        Player.TapCell(3, 4);
        Host.Run(3);
        Assert.All(around, tile => Assert.False(tile));
        Play.NoErrors();
    }

    [Fact]
    public void MatchingOverIceMeltsItAndMeetsTheArmourGoal()
    {
        Play.Level(204);
        Assert.Equal(3, GameBoard.armourBlockCount);
        Swap(2, 0, 2, 1);
        Play.Until(() => GameObject.Find("LevelComplete(Clone)"));
        Assert.Equal(0, GameBoard.armourBlockCount);
    }

    [Fact]
    public void TheLastMoveTheHintScanFindsKeepsTheLevelGoing()
    {
        Play.Level(207);   // its one move is found in the scan's last batch
        Swap(1, 3, 1, 2);
        Play.Until(() => GameObject.Find("LevelComplete(Clone)"));
        Assert.False(GameBoard.GameOver);
    }

    [Fact]
    public void AMatchOverTwoDeepIceCracksItWithoutMelting()
    {
        Play.Title();
        // The prefab is edited on the title screen, before level 208 is started from it, so the
        // level's board is built with the change.
        var board = (GameBoard)Play.Main.HDGameBoardPrefab.GetComponent(typeof(GameBoard));
        ((BasicTile3DNoAnim)board.tileBackground.GetComponent(typeof(BasicTile3DNoAnim))).onMatchedParticles = board.MatchParticles;   // the melt's particles only
        Play.Main.StartCoroutine(Play.Main.StartGameFrom(208));
        Play.Until(() => GameBoard.gameStarted);
        Host.Run(1);
        int ice = GameBoard.armourBlockCount;
        Swap(2, 0, 2, 1);
        // The two-deep ice cracks but stays counted, so the armour count is unchanged.
        Assert.Equal(ice, GameBoard.armourBlockCount);
        Play.NoErrors();
    }

    [Fact]
    public void AnEggThatReachesTheBottomIsCollected()
    {
        Play.Level(205);
        Assert.Equal(GameBoard.COLLECT_GEM, GameBoard.gameBoardId[0, 1]);
        Swap(2, 0, 2, 1);
        Play.Until(() => GameObject.Find("LevelComplete(Clone)"));
        Assert.Equal(0, GameBoard.GoalCollect);
        Play.NoErrors();
    }

    [Fact]
    public void MagicFromAGlowingTileFillsTheGauge()
    {
        var board = Play.Level(201);
        board.EmitMagic(0, 0);
        Host.Run(3);
        // One emit adds 0.1 to the gauge, and the same value is stored under "MagicLevel".
        Assert.Equal(0.1f, GameBoard.MagicCount, 3);
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("MagicLevel", 0), 3);
        Play.NoErrors();
    }
}
