/*
 * Checks board rules on pieces set down with Battle.Place: move and attack tables built from
 * AreaData, blocking, the cells that guard a fountain, and damage sent through BattleObserver.
 * Each test starts in my first summon phase, with my fountain on (3,1) and my door on (6,1).
 */
using System.Collections.Generic;
using System.Linq;
using GameData;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
    /// <summary>
    /// Lists the true cells of an 8×8 table as first index then second index, in ascending order:
    /// true at [1][2] and [2][1] gives "12 21", and a table with none gives an empty string.
    /// </summary>
    static string Cells(bool[][] table) =>
        string.Join(" ", Enumerable.Range(0, 64).Where(i => table[i / 8][i % 8]).Select(i => $"{i / 8}{i % 8}"));

    [Fact]
    public void MoveAreaGoesEachWayAndStopsAtTheBorder()
    {
        Battle.Start();
        var mine = Battle.Place(true, 1, 2, new AreaData { forward = 3, backward = 1, side = 1, diagoFront = 1, diagoBack = 1 });
        // Only the eight neighbours of (1,2) are expected, so forward = 3 stops at y = 3; these
        // move tables keep my pieces within y 0 to 3 and COM's within 4 to 7.
        Assert.Equal("01 02 03 11 13 21 22 23", Cells(mine.GetMoveTable()));
        var enemy = Battle.Place(false, 5, 5, new AreaData { forward = 3 });
        // A COM piece's forward points to lower y: from (4,4) the forward step to (4,3) is dropped
        // and only the backward step to (4,5) survives.
        Assert.Equal("45", Cells(Battle.Place(false, 4, 4, new AreaData { forward = 1, backward = 1 }).GetMoveTable()));
        Assert.Equal("54", Cells(enemy.GetMoveTable()));
    }

    [Fact]
    public void PiecesBlockMovesAndAnAttackStopsOnTheFirstPiece()
    {
        Battle.Start();
        var piece = Battle.Place(true, 1, 0, new AreaData { forward = 3 }, new AreaData { forward = 3 });
        Battle.Place(true, 1, 2);
        Battle.Place(false, 1, 3);
        Assert.Equal("11", Cells(piece.GetMoveTable()));
        // The attack line takes in my own piece at (1,2) and ends there, never reaching the enemy
        // at (1,3); movement ends one cell earlier.
        Assert.Equal("11 12", Cells(piece.GetAttackTable()));
        Assert.Equal((false, true), piece.CheckAndRefleshTable(new Vector2Int(1, 2)));
        Assert.Equal((false, false), piece.CheckAndRefleshTable(new Vector2Int(1, 3)));
        var corner = Battle.Place(true, 0, 0, new AreaData { forward = 2 });
        Battle.Place(true, 0, 1);
        Assert.Equal("", Cells(corner.GetMoveTable()));
    }

    [Fact]
    public void UniqueAreasCountStepsAndStraightLinesFollowIsStraight()
    {
        Battle.Start();
        var ring = Battle.Place(true, 1, 2, new AreaData { isUnique = true, amount = 2, isStraight = false },
                                     new AreaData { isUnique = true, amount = 1, isFilled = true, isStraight = true });
        Assert.Equal("01 03 21 23", Cells(ring.GetMoveTable()));
        // Unlike the move tables, this attack table contains the piece's own cell (1,2) besides
        // its four straight neighbours.
        Assert.Equal("02 11 12 13 22", Cells(ring.GetAttackTable()));
        Battle.Place(true, 0, 1);
        Assert.Equal("03 21 23", Cells(ring.AssumeMoveTable(new Vector2Int(1, 2))));
        var step = Battle.Place(true, 5, 2, new AreaData { isUnique = true, amount = 1, isFilled = true, isStraight = true });
        Battle.Place(true, 5, 3);
        Assert.Equal("42 51 62", Cells(step.GetMoveTable()));
    }

    [Fact]
    public void ProtectingCellsLieBeforeTheFountainWithinItsHalf()
    {
        Battle.Start();
        var cells = Battle.StageMng.GetProtectingCells(new Vector2Int(3, 1), true);
        Assert.Equal(new List<Vector2Int> { new(3, 2), new(3, 3) }, cells.frontCells);
        Assert.Equal(new List<Vector2Int> { new(2, 2), new(1, 3) }, cells.leftCells);
        Assert.Equal(new List<Vector2Int> { new(4, 2), new(5, 3) }, cells.rightCells);
        Assert.Equal(0, cells.frontHardness);

        Battle.Place(true, 2, 2, hp: 70);
        Assert.Equal(70, Battle.StageMng.GetProtectingCells(new Vector2Int(3, 1), true).leftHardness);
        var com = Battle.StageMng.GetProtectingCells(new Vector2Int(7, 6), false);
        Assert.Equal(new List<Vector2Int> { new(7, 5), new(7, 4) }, com.frontCells);
        // For COM, left is higher x, so from x = 7 the left cells leave the board and the list is
        // empty.
        Assert.Empty(com.leftCells);
        Assert.Equal(new List<Vector2Int> { new(6, 5), new(5, 4) }, com.rightCells);
    }

    [Fact]
    public void DamageBreaksAPieceAtZeroAndADoorLosesACardAHit()
    {
        Battle.Start(0, 1, 1, 1, 1, 1, 1, 1, 1);
        Battle.Summon(1, 2, 2);
        Game.WaitFor(() => Battle.StageMng.myPieceList.Count == 1);
        var piece = Battle.StageMng.myPieceList[0];

        BattleObserver.Invoke_OnDamage(new Vector2Int(2, 2), 20);
        // 20 damage leaves 10, so the summoned card starts with 30 HP; the next 10 breaks it.
        Assert.Equal(10, piece.data.HP);
        BattleObserver.Invoke_OnDamage(new Vector2Int(2, 2), 10);
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(2, 2)));
        Assert.Empty(Battle.StageMng.myPieceList);
        Assert.False(piece.gameObject.activeSelf);
        Game.WaitFor(() => Game.Text("Text_Dialog") == "自分 の 賢者の扉 が破壊された！");

        var door = Battle.Door(false);
        int remain = door.GetDoorData().Item3;
        BattleObserver.Invoke_OnDamage(door.cellPos, 40);
        // A door loses one card per hit whatever the damage, and the log records it as 1 damage.
        Assert.Equal(remain - 1, door.GetDoorData().Item3);
        Game.Do("key B");
        Assert.Contains("自分 の 賢者の扉 に 20ダメージ", Game.Text("Text_BattleLog"));
        Assert.Contains("</size>\n自分 の 賢者の扉 に 10ダメージ\n", Game.Text("Text_BattleLog"));
        Assert.Contains("相手 の 扉 に 1ダメージ", Game.Text("Text_BattleLog"));
    }
}
