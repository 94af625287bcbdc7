/*
 * Tests COM's turn end to end, and also by calling ComManager's private decision methods through
 * reflection. Call finds a method by name among the non-public instance methods of the ComManager
 * object, so renaming such a method or making it public breaks these tests.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GameData;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class ComTests
{
    static object Call(string method, params object[] args) =>
        typeof(ComManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game.Find<ComManager>("ComManager"), args);

    [Fact]
    public void ComSummonsMovesAndAttacksThenHandsTheTurnBack()
    {
        Battle.Start();
        // Three cells before COM's fountain at y = 6 is y = 3, the last row of my half.
        var front = Battle.Fountain(false).data.cellPos + new Vector2Int(0, -3);
        var card = Battle.Hand(true).First(h => h.data.characterData.cost <= 4);
        Battle.Summon(card.data.charaID, front.x, front.y);
        // A listener on the private eventOnAttackPhaseEnd counts COM's attack-phase ends; one COM
        // turn should give exactly one.
        int attackPhaseEnds = 0;
        ((UnityEvent)typeof(ComManager).GetField("eventOnAttackPhaseEnd", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Game.Find<ComManager>("ComManager"))).AddListener(() => attackPhaseEnds++);
        Battle.PassTurn();
        Assert.Equal(1, attackPhaseEnds);

        var comPieces = Battle.StageMng.enPieceList.ToList();
        Assert.NotEmpty(comPieces);
        Assert.All(comPieces, p => Assert.InRange(p.data.cellPos.y, 4, 7));
        Assert.True(Battle.Fountain(false).data.energy < 4);
        var before = comPieces.ToDictionary(p => p, p => p.data.cellPos);
        var mine = Battle.StageMng.myPieceList[0];
        int hp = mine.data.HP;

        Battle.PassTurn();
        // Over COM's second turn my piece must have lost HP or been broken, and some COM piece
        // must have moved or been broken.
        Assert.True(mine.data.HP < hp || mine.data.isBroken);
        Assert.Contains(before, kv => kv.Key.data.cellPos != kv.Value || kv.Key.data.isBroken);
    }

    [Fact]
    public void ComSummonsDefensivelyBeforeItsFountainAndAttacksTheStrongestPiece()
    {
        Battle.Start();
        var fountain = Battle.Fountain(false).data.cellPos;
        // The chosen summon cell is one or two rows before COM's fountain, toward lower y.
        var cell = (Vector2Int)Call("SelectSummonCell", true, false);
        Assert.Contains(cell, new[] { fountain + new Vector2Int(0, -1), fountain + new Vector2Int(0, -2) });
        Assert.False((bool)Call("JudgeBehindFounOrDoor", fountain + new Vector2Int(0, -1)));
        Assert.True((bool)Call("JudgeBehindFounOrDoor", fountain + new Vector2Int(0, 1)));

        var attacker = Battle.Place(false, 1, 4, attack: new AreaData { isUnique = true, isFilled = true, amount = 3 });
        var weak = Battle.Place(true, 0, 3, hp: 30);
        var strong = Battle.Place(true, 2, 2, hp: 90);
        Battle.Place(true, 5, 3, hp: 120);
        Assert.Equal(strong.data.cellPos, (Vector2Int)Call("JudgeAttack", attacker.GetAttackTable(), attacker));
        // Removing the 90-HP piece only from myPieceList moves the choice to the 30-HP piece, so
        // JudgeAttack takes its targets from that list; the 120-HP piece at (5,3) is never chosen.
        Battle.StageMng.myPieceList.Remove(strong);
        Assert.Equal(weak.data.cellPos, (Vector2Int)Call("JudgeAttack", attacker.GetAttackTable(), attacker));
    }

    [Fact]
    public void ComKeepsARouteItFoundWhenALaterCellLeadsNowhere()
    {
        Battle.Start();
        Vector2Int Judge(string method, PieceWrapper piece)
        {
            var result = Call(method, piece.GetMoveTable(), piece);
            // A move judger may return a Task<Vector2Int>; Game.WaitFor then waits until that task
            // completes.
            if (result is not Task<Vector2Int> task) return (Vector2Int)result;
            Game.WaitFor(() => task.IsCompleted);
            return task.Result;
        }
        var sideStep = new AreaData { forward = 1, side = 1 };
        var attacker = Battle.Place(false, 4, 5, sideStep, new AreaData { forward = 3 });
        Battle.Place(false, 4, 4);
        // Blocked ahead by its own piece at (4,4), the attacker is sent sideways to (3,5).
        Assert.Equal(new Vector2Int(3, 5), Judge("JudgeMoveOffensive", attacker));

        var piece = Battle.Place(false, 0, 5, sideStep, new AreaData { forward = 1 });
        Battle.Place(false, 1, 4);
        Assert.Equal(new Vector2Int(1, 5), Judge("JudgeMoveDefensive", piece));
        Battle.Place(true, 2, 3);
        Assert.Equal(new Vector2Int(1, 5), Judge("JudgeMoveOffensive", piece));
    }
}
