/*
 * Drives battles through the Game and Battle helpers to check card effects end to end. Each test
 * starts a battle, summons or places pieces, and raises events through BattleObserver or UI
 * commands. It then runs frames until the board, hand, fountain or on-screen text reaches the
 * expected state. Three helpers cover the common moves: summoning and waiting for the piece,
 * waiting for the effect banner, and breaking an enemy piece. The last two tests call
 * EffectDictionary and EffectManager directly instead of waiting for effects to play out.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class EffectTests
{
    /// <summary>
    /// Summons the character at (x, y), then runs frames until the stage reports an object in that
    /// cell, and returns its PieceWrapper so tests can read the live data that effects change. If
    /// nothing arrives within Game.WaitFor's default ten seconds, the assertion inside WaitFor
    /// fails the test.
    /// </summary>
    static PieceWrapper Summoned(int charaID, int x, int y)
    {
        Battle.Summon(charaID, x, y);
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(x, y)) != null);
        return Battle.StageMng.GetObjectInCell(new Vector2Int(x, y)).GetComponent<PieceWrapper>();
    }

    /// <summary>
    /// Waits until the effect-info banner shows exactly this text; a banner that only partly
    /// matches keeps the wait going until it times out and fails.
    /// </summary>
    static void WaitForBanner(string text) => Game.WaitFor(() => Game.Text("Text_EffectInfo") == text);

    /// <summary>
    /// Places an enemy piece, then deals damage equal to its full HP at its cell, so HP reaches
    /// zero and the break path runs; the tests below use this to set off their enemy-break
    /// triggers.
    /// </summary>
    static void BreakEnemyPiece(int x, int y)
    {
        var enemy = Battle.Place(false, x, y);
        BattleObserver.Invoke_OnDamage(new Vector2Int(x, y), enemy.data.HP);
    }

    [Fact]
    public void SummonEffectFiresShowsItsSentenceAndGrowsTheVessel()
    {
        Battle.Start(0, 1, 1, 2, 2, 2, 2, 2, 2);
        Summoned(2, 2, 2);
        // The banner must show the whole activation sentence before the vessel is read, so the
        // check cannot run ahead of the effect.
        WaitForBanner("自分 の 泉の壺 の効果発動！\n１.【この駒の召喚時】\n自分の泉の器を＋1する。");
        // Vessel and energy are compared as one tuple so that a failure reports both values
        // together.
        Assert.Equal((5, 3), (Battle.Fountain(true).data.vessel, Battle.Fountain(true).data.energy));
        // Key B opens the battle log, which must keep the same activation line the banner showed.
        Game.Do("key B");
        Assert.Contains("自分 の 泉の壺 の効果発動！", Game.Text("Text_BattleLog"));
    }

    [Fact]
    public void DrawEffectAddsAHandCard()
    {
        Battle.Start(0, 1, 1, 1, 1, 1, 1, 1, 1);
        Summoned(1, 2, 2);
        // The summon effect draws a card, and a hand count of 4 shows that the draw has landed.
        Game.WaitFor(() => Battle.Hand(true).Length == 4);
        Assert.Equal(1, Battle.Door(true).GetDoorData().Item3);
    }

    [Fact]
    public void HealEffectRaisesTheSummonedPiecesHP()
    {
        Battle.Start(0, 1, 1, 26, 26, 26, 26, 26, 26);
        var organ = Summoned(26, 2, 2);
        // The test has no other assertion; it passes only if the wait succeeds within the time
        // limit.
        Game.WaitFor(() => organ.data.HP == 60);
    }

    [Fact]
    public void PowerEffectRaisesPowerAndLoweringStopsAtZero()
    {
        Battle.Start(0, 1, 1, 27, 27, 27, 27, 27, 27);
        var herald = Summoned(27, 2, 2);
        Game.WaitFor(() => herald.data.power == 25);

        // A hand-built effect of -100 power on the origin piece at (2, 2). Starting from power 25
        // this would give -75, and the next assertion requires the result to stop at 0.
        var weaken = new EffectContent(0, ("攻撃力", "起点駒", -100)) { targetCellPos = new Vector2Int(2, 2) };
        // Raised without running any frames: the power is read on the very next line, so the
        // change must apply during the call.
        BattleObserver.Invoke_OnEffectActivate(new[] { weaken });
        Assert.Equal(0, herald.data.power);
    }

    [Fact]
    public void DamageEffectOfABrokenPieceHitsTheEnemyFountain()
    {
        Battle.Start(0, 1, 1, 18, 18, 18, 18, 18, 18);
        Summoned(18, 2, 2);
        // 20 damage to the summoned piece at (2, 2) is meant to break it; the piece's own break
        // effect must then bring the enemy fountain to 170 HP.
        BattleObserver.Invoke_OnDamage(new Vector2Int(2, 2), 20);
        Game.WaitFor(() => Battle.Fountain(false).data.HP == 170);
    }

    [Fact]
    public void APieceAnEffectBringsToZeroBreaksOnceAttackerOrNot()
    {
        // The first half needs piece 11's effect to break a 20 HP enemy that arrives at (2, 5),
        // removing it from both the cell and the enemy piece list.
        Battle.Start(0, 1, 1, 11, 11, 11, 11, 11, 11);
        Summoned(11, 2, 2);
        var summoned = Battle.Place(false, 2, 5, hp: 20);
        // Announces the placed piece as a successful summon so that the effect of the piece at (2,
        // 2) reacts to its arrival.
        BattleObserver.Invoke_OnSummonSuccess(summoned.data);
        Game.WaitFor(() => Game.Text("Text_Dialog") == "相手 の テスト が破壊された！");
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(2, 5)));
        Assert.DoesNotContain(summoned, Battle.StageMng.enPieceList);

        // The second half restarts the battle. A 10 HP attacker hits the piece at (2, 2), and that
        // piece's effect takes the attacker to zero. The broken event must be counted exactly
        // once.
        Battle.Start(0, 1, 1, 21, 21, 21, 21, 21, 21);
        Summoned(21, 2, 2);
        int breaks = 0;
        // The using declaration disposes the subscription when the method ends; breaks counts
        // every OnBroken notification received until then.
        using var counting = BattleObserver.OnBroken.Subscribe(_ => breaks++);
        var attacker = Battle.Place(false, 2, 4, hp: 10);
        var attack = attacker.OnAttack(new Vector2Int(2, 2));
        // Frames run until the attack's IsCompleted is true, so the board is checked only after
        // the whole attack and its effects have finished.
        Game.WaitFor(() => attack.IsCompleted);
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(2, 4)));
        Assert.Equal(1, breaks);
    }

    [Fact]
    public void AttackableEffectLetsAFreshPieceAttackWhenAnEnemyBreaks()
    {
        Battle.Start(0, 1, 1, 10, 10, 10, 10, 10, 10);
        var captain = Summoned(10, 2, 2);
        // A freshly summoned piece starts unable to attack; only the enemy break below should
        // change that.
        Assert.False(captain.data.isAttackable);
        BreakEnemyPiece(2, 5);
        Game.WaitFor(() => captain.data.isAttackable);
    }

    [Fact]
    public void TokenEffectSummonsBesideTheOwnDoor()
    {
        Battle.Start(0, 1, 1, 3, 3, 3, 3, 3, 3);
        Summoned(3, 2, 2);
        BreakEnemyPiece(2, 5);
        // The player's door resolves to (6, 1) in the last test, so (6, 2) is the neighbouring
        // cell where the token should appear.
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(6, 2)) != null);
        var token = Battle.StageMng.GetObjectInCell(new Vector2Int(6, 2)).GetComponent<PieceWrapper>();
        // A token carries charaID -1 and belongs to the player.
        Assert.Equal(("棋兵トークン", true, -1), (token.data.name, token.data.isMyPiece, token.data.charaID));
        // Ending the phase must not drop the token from the player's piece list.
        Game.Do("button Button_Phase");
        Assert.Contains(token, Battle.StageMng.myPieceList);
    }

    [Fact]
    public void SwapPutsThePieceOnTheFountainsCellAndItMovesFromThere()
    {
        Battle.Start(0, 1, 1, 25, 25, 25, 25, 25, 25);
        var spring = Summoned(25, 2, 2);
        // Summoning at (2, 2) swaps the piece with the player's fountain, which sits at (3, 1),
        // the cell the own-fountain target resolves to in the last test.
        Game.WaitFor(() => spring.data.cellPos == new Vector2Int(3, 1));
        Assert.Equal(new Vector2Int(2, 2), Battle.Fountain(true).data.cellPos);
        Assert.Equal("MyFountain", Battle.StageMng.GetObjectInCell(new Vector2Int(2, 2)).name);
        // From the new cell (3, 1), target (3, 0) gives (true, false), while (2, 3) near the old
        // spot gives (false, false). This shows the move table is measured from where the piece
        // now stands.
        Assert.Equal((true, false), spring.CheckAndRefleshTable(new Vector2Int(3, 0)));
        Assert.Equal((false, false), spring.CheckAndRefleshTable(new Vector2Int(2, 3)));
    }

    [Fact]
    public void PlayerPicksOneOfSeveralEffectsThatFireTogether()
    {
        Battle.Start(0, 1, 1, 3, 4, 3, 4, 3, 4, 3, 4);
        // Each summon takes whatever card is first in the hand, so the two pieces are later
        // referred to by name rather than by ID.
        var first = Summoned(Battle.Hand(true)[0].data.charaID, 2, 2);
        var second = Summoned(Battle.Hand(true)[0].data.charaID, 4, 2);
        BreakEnemyPiece(2, 5);
        // Two pieces with an enemy-break trigger react to one break, so the game prompts for a
        // choice and highlights both cells through their first child.
        Game.WaitFor(() => GameObject.Find("Text_SelectInfo").GetComponent<TMPro.TMP_Text>().text != "");
        Assert.Contains("複数の【相手駒の破壊時】効果トリガーが起動しました。", Game.Text("Text_SelectInfo"));
        Assert.True(GameObject.Find("Cell_2_2").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(GameObject.Find("Cell_4_2").transform.GetChild(0).gameObject.activeSelf);
        // A second enemy break is raised while the first choice is still open.
        BreakEnemyPiece(3, 5);
        Game.Wait(0.5f);

        // Clicking a highlighted piece switches the execute button into select mode.
        Game.Do("click " + second.name);
        Assert.Equal("選択", Game.Text("Text_Excute"));
        Game.Do("button Button_Excute");
        WaitForBanner($"自分 の {second.data.name} の効果発動！\n１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。");
        Game.Wait(1);
        // Only (6, 2) receives the token; (6, 0), on the door's other side, stays empty.
        Assert.NotNull(Battle.StageMng.GetObjectInCell(new Vector2Int(6, 2)));
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(6, 0)));

        // After the first effect resolves, the prompt must appear again before the remaining piece
        // can be chosen.
        Game.WaitFor(() => GameObject.Find("Text_SelectInfo").GetComponent<TMPro.TMP_Text>().text != "");
        Game.Do("click " + first.name);
        Game.Do("button Button_Excute");
        WaitForBanner($"自分 の {first.data.name} の効果発動！\n１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。");
    }

    [Fact]
    public void ReversiMirrorsThePieceSideToSideAndHealsThoseBetween()
    {
        Battle.Start(0, 1, 1, 28, 28, 28, 28, 28, 28);
        // A friendly piece at (4, 2) lies between the summon at (1, 2) and its mirror at (6, 2),
        // so the effect heals it to 80 HP.
        var between = Battle.Place(true, 4, 2);
        Summoned(28, 1, 2);
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(6, 2)) != null);
        var mirrored = Battle.StageMng.GetObjectInCell(new Vector2Int(6, 2)).GetComponent<PieceWrapper>();
        Assert.Equal(("ライトプリズム", true), (mirrored.data.name, mirrored.data.isMyPiece));
        Assert.Equal(80, between.data.HP);

        // A hand-built effect aims at (6, 1) with a source piece at (1, 3); a new object must then
        // appear at (6, 3).
        var reversi = new EffectContent(0, ("リバーシ", "自分扉", 0)) { targetCellPos = new Vector2Int(6, 1) };
        reversi.SetSourcePiece(Battle.Place(true, 1, 3).data);
        BattleObserver.Invoke_OnEffectActivate(new[] { reversi });
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(6, 3)) != null);
    }

    [Fact]
    public void ReverseReversiMirrorsFrontToBackAndDamagesThoseBetween()
    {
        Battle.Start(0, 1, 1, 29, 29, 29, 29, 29, 29);
        // The enemy piece at (2, 4) lies between (2, 2) and the mirror at (2, 5), so it takes
        // damage down to 20 HP.
        var between = Battle.Place(false, 2, 4);
        Summoned(29, 2, 2);
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(2, 5)) != null);
        var mirrored = Battle.StageMng.GetObjectInCell(new Vector2Int(2, 5)).GetComponent<PieceWrapper>();
        Assert.Equal(("リバースプリズム", true), (mirrored.data.name, mirrored.data.isMyPiece));
        Assert.Equal(20, between.data.HP);
    }

    [Fact]
    public void TriggerMatchesWhoAndWhenAndUnknownTimingsGiveNone()
    {
        var me = new PieceData { pieceID = 1, isMyPiece = true };
        var ally = new PieceData { pieceID = 2, isMyPiece = true };
        var enemy = new PieceData { pieceID = 1, isMyPiece = false };
        // A trigger can combine several delegates, and Fires requires every one in the invocation
        // list to accept the timing, the acting piece and me as owner. Because me and enemy share
        // pieceID 1, the checks also depend on isMyPiece.
        bool Fires(string trigger, string timing, PieceData act) =>
            EffectDictionary.GetEffectTrigger(trigger).GetInvocationList().All(t => ((EffectTrigger)t)(timing, act, me));

        Assert.True(Fires("この駒の召喚時", "この駒の召喚時", me));
        Assert.False(Fires("この駒の召喚時", "この駒の召喚時", ally));
        Assert.False(Fires("この駒の召喚時", "この駒の召喚時", enemy));
        Assert.True(Fires("味方駒の移動時", "味方駒の移動時", ally));
        Assert.False(Fires("味方駒の移動時", "味方駒の移動時", enemy));
        Assert.True(Fires("相手駒の破壊時", "相手駒の破壊時", enemy));
        Assert.False(Fires("相手駒の破壊時", "相手駒の攻撃時", enemy));
        // An empty or unknown trigger name gives null, not a delegate that never fires.
        Assert.Null(EffectDictionary.GetEffectTrigger(""));
        Assert.Null(EffectDictionary.GetEffectTrigger("この駒の謎時"));
    }

    [Fact]
    public void EffectTargetsTheCellItsTargetNames()
    {
        Battle.Start();
        var effects = Game.Find<EffectManager>("GameManagers");
        var source = new PieceData { cellPos = new Vector2Int(2, 2), isMyPiece = true };
        var act = new PieceData { cellPos = new Vector2Int(5, 5), isMyPiece = false };
        // Each call builds a heal of 1 with the given target word, resolves it through
        // OnEffectTriggered and returns the chosen cell. The source at (2, 2) and the acting piece
        // at (5, 5) tell the two piece targets apart.
        Vector2Int Target(string target)
        {
            var content = new EffectContent(0, ("回復", target, 1));
            content.SetSourcePiece(source);
            content.SetActPiece(act);
            effects.OnEffectTriggered("この駒の召喚時", content);
            return content.targetCellPos;
        }
        Assert.Equal(new Vector2Int(2, 2), Target("この駒"));
        Assert.Equal(new Vector2Int(5, 5), Target("起点駒"));
        Assert.Equal(new Vector2Int(3, 1), Target("自分泉"));
        // The enemy fountain and door cells are read from the running battle instead of being
        // written out.
        Assert.Equal(Battle.Fountain(false).data.cellPos, Target("相手泉"));
        Assert.Equal(new Vector2Int(6, 1), Target("自分扉"));
        Assert.Equal(Battle.Door(false).cellPos, Target("相手扉"));
    }
}
