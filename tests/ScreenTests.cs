/*
 * Checks the battle screen's panels against clicks and battle events. This covers the info panel
 * and execute button for cards, pieces, fountain and door, the detail panel for a card and a
 * token, and the key B battle log. It also covers hand dragging, particles and music. Shown relies
 * on GameObject.Find, which only finds active objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    static bool Shown(string name) => GameObject.Find(name) != null;

    [Fact]
    public void InfoPanelAndExecuteButtonFollowWhatIsClicked()
    {
        Battle.Start(0, 1, 1, 4, 4, 4, 4, 4, 4);
        Game.Do("click MyHand00");
        // The info text uses TextMeshPro rich-text tags, and each <alpha=#00>0 pads a value with
        // an invisible digit so the columns line up.
        Assert.Equal("<size=90%>自分の手札\n<size=100%>歩兵4<size=30%>\n \n<size=100%>ＨＰ　　<alpha=#00>0<alpha=#FF>50\n攻撃力　<alpha=#00>0<alpha=#FF>20\n\nコスト　2", Game.Text("Text_MyObjInfo"));
        Assert.Equal("召喚", Game.Text("Text_Excute"));
        Game.Do("button Button_Excute");
        Game.Do("click Cell_2_2");
        Game.WaitFor(() => Shown("MyPiece000"));

        Game.Do("click MyPiece000");
        Assert.StartsWith("<size=90%>自分の駒\n<size=100%>歩兵4", Game.Text("Text_MyObjInfo"));
        Assert.Equal("移動", Game.Text("Text_Excute"));
        // Right after being summoned, the piece shows the NG icons for moving and attacking and no
        // OK move icon.
        Assert.True(Shown("Icon_MyMove_NG") && Shown("Icon_MyAttack_NG") && !Shown("Icon_MyMove_OK"));

        Game.Do("click MyFountain");
        Assert.Equal("自分の泉\n\nＨＰ　　200\nエネルギー　2 / 4\n", Game.Text("Text_MyObjInfo"));
        // The fountain offers no action, so the button label is empty and the button cannot be
        // pressed.
        Assert.Equal("", Game.Text("Text_Excute"));
        Assert.False(Game.Find<Button>("Button_Excute").interactable);
        Assert.False(Shown("Icon_MyMove_NG"));
        Game.Do("click ComDoor");
        Assert.Equal("相手の扉\n\n枚数　　17", Game.Text("Text_EnObjInfo"));

        // In the attack phase the same piece now offers an attack, while a hand card offers
        // nothing.
        Game.Do("button Button_Phase");
        Assert.Equal("自分のターン\n攻撃フェーズ", Game.Text("Text_Turn"));
        Game.Do("click MyPiece000");
        Assert.Equal("攻撃", Game.Text("Text_Excute"));
        Game.Do("click " + Battle.Hand(true)[0].name);
        Assert.Equal("", Game.Text("Text_Excute"));
    }

    [Fact]
    public void DetailPanelShowsTheEffectSentencesAndNoneForAToken()
    {
        Battle.Start(0, 1, 1, 3, 3, 3, 3, 3, 3);
        Game.Do("click MyHand00");
        Game.Do("button Button_MyDetail");
        // 0.4 seconds gives the detail panel time to fade fully in or out before its alpha is
        // read.
        Game.Wait(0.4f);
        Assert.Equal(1f, Game.Find<CanvasGroup>("Group_MyDetail").alpha);
        Assert.Equal("１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。\n", Game.Text("Text_MyDetail"));
        Assert.Equal("card03", Game.Find<Image>("Image_MyDetail").sprite.name);
        Game.Do("button Button_MyDetail");
        Game.Wait(0.4f);
        Assert.Equal(0f, Game.Find<CanvasGroup>("Group_MyDetail").alpha);

        Game.Do("button Button_Excute");
        Game.Do("click Cell_2_2");
        Game.WaitFor(() => Shown("MyPiece000"));
        var enemy = Battle.Place(false, 2, 5);
        BattleObserver.Invoke_OnDamage(enemy.data.cellPos, enemy.data.HP);
        // Breaking the enemy makes the first piece's effect summon a token as MyPiece001, whose
        // detail text is empty.
        Game.WaitFor(() => Shown("MyPiece001"));
        Game.Do("click MyPiece001");
        Game.Do("button Button_MyDetail");
        Assert.Equal("", Game.Text("Text_MyDetail"));
        Assert.Equal("cardT0", Game.Find<Image>("Image_MyDetail").sprite.name);

        Game.Do("click " + Battle.Place(false, 2, 6).name);
        Game.Do("button Button_EnDetail");
        Assert.Equal("card00", Game.Find<Image>("Image_EnDetail").sprite.name);
    }

    [Fact]
    public void LogRecordsTheBattleAndKeyBTogglesItWhileDraggedHandsSnapBack()
    {
        Battle.Start();
        var hands = GameObject.Find("MyHandCards").transform;
        var home = hands.position;
        // A drag of 320 is expected to shift the hand row by 0.5 units, and passing the turn must
        // put it back.
        Game.Do("drag MyHand00 320");
        Assert.Equal(home.x + 0.5f, hands.position.x, 3);

        Battle.PassTurn();
        Assert.Equal(home, hands.position);
        Assert.False(Shown("Text_BattleLog"));
        Game.Do("key B");
        var log = Game.Text("Text_BattleLog");
        Assert.Contains("ゲーム開始！", log);
        Assert.Contains("Turn Change：相手のターン", log);
        Assert.Contains("Turn Change：自分のターン", log);
        Assert.Contains("相手 は ", log);
        Game.Do("key B");
        Assert.False(Shown("Text_BattleLog"));
    }

    [Fact]
    public void ParticlesComeAndGoAndTheMusicTurnsWhenTheFountainRunsLow()
    {
        Battle.Start();
        var audio = GameObject.FindWithTag("AudioManager").GetComponents<AudioSource>();
        Assert.Equal("BGM3", audio[1].clip.name);
        // Any hand card costing at most 4 is summoned, so the test does not depend on which cards
        // were drawn.
        Battle.Summon(Battle.Hand(true).First(h => h.data.characterData.cost <= 4).data.charaID, 2, 2);
        var summon = GameObject.Find("Particle_Summon(Clone)");
        Assert.Equal(new Vector3(2, 0, 2), summon.transform.position);
        Assert.Equal(GameObject.Find("MyDoor").transform, GameObject.Find("Particle_Door(Clone)").transform.parent);
        Assert.Contains("SE10", audio[0].oneShots.Select(c => c.name));
        // Both particle objects must be gone two seconds later.
        Game.Wait(2);
        Assert.False(Shown("Particle_Summon(Clone)") || Shown("Particle_Door(Clone)"));

        // 150 damage to the player's fountain at (3, 1) must show a damage particle on that cell,
        // play SE15 and switch the music from BGM3 to BGM4.
        BattleObserver.Invoke_OnDamage(new Vector2Int(3, 1), 150);
        Assert.Equal(new Vector3(3, 0, 1), GameObject.Find("Particle_Damage(Clone)").transform.position);
        Assert.Equal("SE15", audio[0].oneShots.Last().name);
        Assert.Equal("BGM4", audio[1].clip.name);
    }
}
