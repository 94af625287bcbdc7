using System.Linq;
using System.Reflection;
using GameData;
using UnityEngine;
using Xunit;

public class ComTests
{
    static object Call(string method, params object[] args) =>
        typeof(ComManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game.Find<ComManager>("ComManager"), args);

    [Fact]
    public void ComSummonsMovesAndAttacksThenHandsTheTurnBack()
    {
        Battle.Start();
        var front = Battle.Fountain(false).data.cellPos + new Vector2Int(0, -3);
        var card = Battle.Hand(true).First(h => h.data.characterData.cost <= 4);
        Battle.Summon(card.data.charaID, front.x, front.y);
        Battle.PassTurn();

        var comPieces = Battle.StageMng.enPieceList.ToList();
        Assert.NotEmpty(comPieces);
        Assert.All(comPieces, p => Assert.InRange(p.data.cellPos.y, 4, 7));
        Assert.True(Battle.Fountain(false).data.energy < 4);
        var before = comPieces.ToDictionary(p => p, p => p.data.cellPos);
        var mine = Battle.StageMng.myPieceList[0];
        int hp = mine.data.HP;

        Battle.PassTurn();
        Assert.True(mine.data.HP < hp || mine.data.isBroken);
        Assert.Contains(before, kv => kv.Key.data.cellPos != kv.Value || kv.Key.data.isBroken);
    }

    [Fact]
    public void ComSummonsDefensivelyBeforeItsFountainAndAttacksTheStrongestPiece()
    {
        Battle.Start();
        var fountain = Battle.Fountain(false).data.cellPos;
        var cell = (Vector2Int)Call("SelectSummonCell", true, false);
        Assert.Contains(cell, new[] { fountain + new Vector2Int(0, -1), fountain + new Vector2Int(0, -2) });

        var attacker = Battle.Place(false, 1, 4, attack: new AreaData { isUnique = true, isFilled = true, amount = 3 });
        var weak = Battle.Place(true, 0, 3, hp: 30);
        var strong = Battle.Place(true, 2, 2, hp: 90);
        Battle.Place(true, 5, 3, hp: 120);
        Assert.Equal(strong.data.cellPos, (Vector2Int)Call("JudgeAttack", attacker.GetAttackTable(), attacker));
        Battle.StageMng.myPieceList.Remove(strong);
        Assert.Equal(weak.data.cellPos, (Vector2Int)Call("JudgeAttack", attacker.GetAttackTable(), attacker));
    }
}
