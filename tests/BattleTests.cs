/*
 * Plays battles through the commands a player would give: setting up the fountain and door, the
 * phase cycle with COM, summoning, moving, attacking, and the two endings tried here. Results are
 * read from on-screen texts, from StageManager's cells and from Battle.Hand, and texts are
 * compared exactly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Clicks on enemy cells are refused with a message and change nothing; once my door is set,
    /// COM's fountain is on y = 6 and its door on y = 7.
    /// </summary>
    [Fact]
    public void SetUpPlacesFountainThenDoorThenBothDraw()
    {
        Battle.Enter();
        Assert.Equal("泉を配置してください", Game.Text("Text_Message"));
        Game.Do("click Cell_3_4");
        Assert.Equal("配置不能：\nそのマスは敵陣です", Game.Text("Text_Message"));
        Game.Do("click Cell_3_1");
        Assert.Equal("扉を配置してください", Game.Text("Text_Message"));

        Game.Do("click Cell_6_5");
        Assert.Equal("配置不能：\nそのマスは敵陣です", Game.Text("Text_Message"));
        Game.Do("click Cell_3_1");
        Assert.Equal("MyFountain", Battle.StageMng.GetObjectInCell(new Vector2Int(3, 1)).name);
        // (4,2) is one of the fountain's right-hand protecting cells, so the door may not go
        // there.
        Game.Do("click Cell_4_2");
        Assert.Equal("配置不能：\nそのマスは泉を守るマスのため配置できません", Game.Text("Text_Message"));
        Game.Do("click Cell_6_1");

        var stage = Battle.StageMng;
        Assert.Equal("MyFountain", stage.GetObjectInCell(new Vector2Int(3, 1)).name);
        Assert.Equal("MyDoor", stage.GetObjectInCell(new Vector2Int(6, 1)).name);
        Assert.Equal(6, Battle.Fountain(false).data.cellPos.y);
        Assert.Equal(7, Battle.Door(false).cellPos.y);
        Assert.Equal("ComDoor", stage.GetObjectInCell(Battle.Door(false).cellPos).name);
        Battle.WaitForPhase("自分のターン\n召喚フェーズ");
        Assert.Equal(3, Battle.Hand(false).Length);
        Assert.Equal(3 + 1, Battle.Hand(true).Length);
    }

    /// <summary>
    /// Vessel and energy start at 4 and both reach 5 by my next summon phase, with one more card in
    /// hand; COM's own turn is given up to 90 seconds.
    /// </summary>
    [Fact]
    public void TurnGoesThroughPhasesToComAndBack()
    {
        Battle.Enter();
        Game.Do("click Cell_3_1");
        Game.Do("click Cell_6_1");
        Battle.WaitForPhase("自分のターン\n召喚フェーズ");
        Assert.Equal("手札、駒をクリックして\n選択", Game.Text("Text_Message"));
        Assert.Equal((4, 4), (Battle.Fountain(true).data.vessel, Battle.Fountain(true).data.energy));
        Game.Do("button Button_Phase");
        Assert.Equal("自分のターン\n攻撃フェーズ", Game.Text("Text_Turn"));
        Game.Do("button Button_Phase");
        Assert.Equal("自分のターン\n終了フェーズ", Game.Text("Text_Turn"));
        // In the end phase and through COM's turn the phase button is refused, and
        // Commands.Execute returns the refusal as text.
        Assert.Equal("Button_Phase is not interactable", Commands.Execute("button Button_Phase"));

        Battle.WaitForPhase("相手のターン\n開始フェーズ");
        Assert.Equal(4, Battle.Fountain(false).data.vessel);
        Assert.Equal(4, Battle.Hand(false).Length);
        Assert.Equal("Button_Phase is not interactable", Commands.Execute("button Button_Phase"));
        Battle.WaitForPhase("自分のターン\n開始フェーズ", 90);
        Battle.WaitForPhase("自分のターン\n召喚フェーズ");
        Assert.Equal((5, 5), (Battle.Fountain(true).data.vessel, Battle.Fountain(true).data.energy));
        Assert.Equal(5, Battle.Hand(true).Length);
    }

    [Fact]
    public void SummonPutsThePieceOnMyHalfAndPaysItsCost()
    {
        // Deck 0 with the trailing ids makes my deck six copies of card 4, of which four are in
        // hand.
        Battle.Start(0, 1, 1, 4, 4, 4, 4, 4, 4);
        Assert.Equal(4, Battle.Hand(true).Length);

        Battle.Summon(4, 2, 5);
        Assert.Equal("召喚不能：\nそのマスは敵陣です", Game.Text("Text_Message"));
        Battle.Summon(4, 3, 1);
        Assert.Equal("召喚不能：\nそのマスに泉があります", Game.Text("Text_Message"));

        Battle.Summon(4, 2, 2);
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(2, 2)) != null);
        var piece = Battle.StageMng.GetObjectInCell(new Vector2Int(2, 2)).GetComponent<PieceWrapper>();
        Assert.Equal(("歩兵4", true), (piece.data.name, piece.data.isMyPiece));
        // Energy falls from 4 to 2, so this card costs 2; the three remaining hand cards sit 1.5
        // apart, centred on x = 0.
        Assert.Equal(2, Battle.Fountain(true).data.energy);
        Assert.Equal(new[] { -1.5f, 0, 1.5f }, Battle.Hand(true).Select(h => h.transform.localPosition.x));

        Battle.Summon(4, 2, 2);
        Assert.Equal("召喚不能：\nそのマスに駒があります", Game.Text("Text_Message"));
        // (4,2) guards the fountain, yet this summon succeeds: the protecting-cell rule refused
        // the door there but does not refuse this piece.
        Battle.Summon(4, 4, 2);
        Game.WaitFor(() => Battle.StageMng.GetObjectInCell(new Vector2Int(4, 2)) != null);
        Assert.Equal(0, Battle.Fountain(true).data.energy);
        Battle.Summon(4, 5, 2);
        // With 0 energy the third summon is refused and the cell stays empty.
        Assert.Equal("召喚不能：\nコストが足りません", Game.Text("Text_Message"));
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(5, 2)));
    }

    [Fact]
    public void MoveGoesOnlyWithinTheMoveArea()
    {
        Battle.Start(0, 1, 1, 4, 4, 4, 4, 4, 4);
        Battle.Summon(4, 2, 2);
        Battle.PassTurn();
        var piece = Game.Find<PieceWrapper>("MyPiece000");

        foreach (var outOfRange in new[] { "Cell_5_2", "Cell_2_4" })
        {
            Game.Do("click MyPiece000");
            Game.Do("button Button_Excute");
            Game.Do("click " + outOfRange);
            Assert.Equal("移動不能：\n移動範囲外です", Game.Text("Text_Message"));
        }
        Game.Do("click MyPiece000");
        Assert.Equal("移動", Game.Text("Text_Excute"));
        Game.Do("button Button_Excute");
        Game.Do("click Cell_2_3");
        Assert.Equal("移動成功", Game.Text("Text_Message"));
        Assert.Equal(new Vector2Int(2, 3), piece.data.cellPos);
        Assert.Same(piece.gameObject, Battle.StageMng.GetObjectInCell(new Vector2Int(2, 3)));
        Assert.Null(Battle.StageMng.GetObjectInCell(new Vector2Int(2, 2)));
        Game.Wait(0.5f);
        // After the 0.5 s wait the piece stands at world (2, 0.25, 3): cell x and cell y become
        // world x and world z.
        Assert.Equal(new Vector3(2, 0.25f, 3), piece.transform.position);
    }

    [Fact]
    public void AttackOnTheFountainEndsTheGameAndTheTitleButtonLeaves()
    {
        Battle.Start(0, 0, 1, Enumerable.Repeat(23, 12).ToArray());
        var fountain = Battle.Fountain(false);
        Battle.Summon(23, fountain.data.cellPos.x, 3);
        Battle.PassTurn();

        // With HP at 40, this one attack is expected to leave exactly 0 and end the game.
        fountain.data.HP = 40;
        Game.Do("button Button_Phase");
        Game.Do("click MyPiece000");
        Assert.Equal("攻撃", Game.Text("Text_Excute"));
        Game.Do("button Button_Excute");
        Game.Do("click ComFountain");
        Assert.Equal("攻撃成功", Game.Text("Text_Message"));
        Game.WaitFor(() => GameObject.Find("Button_Title") != null);
        Assert.Equal(0, fountain.data.HP);
        Assert.Equal("YOU WIN!!", Game.Text("Text_CutIn"));
        Assert.Equal("相手の泉 の HPが0になりました", Game.Text("Text_EffectInfo"));

        Game.Do("button Button_Title");
        Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EmptyDeckEndsTheGameAndANewBattleStartsAfresh()
    {
        // COM's custom deck holds just three copies of card 0; after my two phases the game ends
        // in my win and ComDoor is gone.
        Battle.Start(1, 0, 1, 0, 0, 0);
        Game.Do("button Button_Phase");
        Game.Do("button Button_Phase");
        Game.WaitFor(() => GameObject.Find("Button_Title") != null);
        Assert.Equal("YOU WIN!!", Game.Text("Text_CutIn"));
        Assert.False(GameObject.Find("ComDoor"));

        Game.Do("button Button_Title");
        // A new custom deck is written before the next battle; fresh hands of 4 and 3 show that
        // the earlier battle left nothing behind.
        System.IO.File.WriteAllText(Game.DataFile("DeckData_Custom.json"), "{\"cards\":[{\"cardID\":0,\"card_number\":3},{\"cardID\":2,\"card_number\":3}]}");
        Game.Do("button Button_Start");
        Game.Do("button Button_Sortie");
        Game.WaitFor(() => GameObject.Find("GameManagers") != null);
        Game.Do("click Cell_3_1");
        Assert.Equal("扉を配置してください", Game.Text("Text_Message"));
        Game.Do("click Cell_6_1");
        Battle.WaitForPhase("自分のターン\n召喚フェーズ");
        Assert.Equal(4, Battle.Hand(true).Length);
        Assert.Equal(3, Battle.Hand(false).Length);
    }
}
