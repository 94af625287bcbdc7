/*
 * Starts a fresh game at the Title scene and drives the menus with typed commands. The tests check
 * sounds, volume sliders, the deck preview window, deck registration, and how the deck manager
 * reads and writes decks. Audio is read from the object tagged AudioManager. Saves land in Game's
 * temporary copy of the data folder, so each test works on its own files.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The tests use index 0 as the source for one-shot sound effects and index 1 as the music
    /// source.
    /// </summary>
    static AudioSource Source(int index) => GameObject.FindWithTag("AudioManager").GetComponents<AudioSource>()[index];

    [Fact]
    public void TitleButtonPlaysClickAndLoadsItsSceneWithItsMusic()
    {
        Game.Start();
        Assert.Equal("BGM0", Source(1).clip.name);

        Game.Do("button Button_DeckRegister");
        // One extra frame lets the scene load finish before the active scene and the music are
        // read.
        Game.Frame();
        Assert.Equal("SE0", Source(0).oneShots.Last().name);
        Assert.Equal(0.5f, Source(0).oneShotVolume, 3);
        Assert.Equal("DeckRegister2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("BGM2", Source(1).clip.name);
        Assert.True(Source(1).isPlaying);
    }

    [Fact]
    public void VolumeSliderSetsVolumeAndShowsIt()
    {
        Game.Start();
        // Both volumes read 50 at the start, and a slider value of 80 is expected to set the
        // volume to 0.8.
        Assert.Equal(("50", "50"), (Game.Text("Text_SEVolume"), Game.Text("Text_BGMVolume")));
        Game.Do("slide Slider_SE 80");
        Game.Do("slide Slider_BGM 20");
        Assert.Equal(0.8f, Source(0).volume, 3);
        Assert.Equal(0.2f, Source(1).volume, 3);
        Assert.Equal("80", Game.Text("Text_SEVolume"));
        Assert.Equal("20", Game.Text("Text_BGMVolume"));
    }

    [Fact]
    public void PreparationListsTheChosenDeckAndHidesTheWindow()
    {
        Game.Start();
        Game.Do("button Button_Start");
        Game.Frame();
        Game.Do("select Dropdown_MyDeck 1");
        Game.Do("button Button_MyDeckCheck");
        var listing = Game.Text("Content_DeckWindow");
        Assert.StartsWith("クロウチ<indent=45%>× 3枚</indent>\n歩兵3<indent=45%>× 3枚</indent>\n", listing);
        // The listing has nine lines, each ending in a newline. Splitting on '\n' gives ten parts
        // with an empty last one, hence the minus one.
        Assert.Equal(9, listing.Split('\n').Length - 1);

        Game.Do("button Button_CloseWindow");
        Game.Wait(0.5f);
        Assert.Null(GameObject.Find("DeckWindow"));
    }

    [Fact]
    public void DeckRegistrationCountsShowsInfoAndSaves()
    {
        Game.Start();
        Game.Do("button Button_DeckRegister");
        Game.Frame();
        Game.Frame();
        Assert.Equal("3", Game.Text("Count00"));
        // The minus and plus buttons disappear at the limits: a count of 0 has no minus button,
        // and a count of 3 has no plus button.
        Assert.Null(GameObject.Find("Minus08"));

        Game.Do("button Plus01");
        Assert.Equal("3", Game.Text("Count01"));
        Assert.Null(GameObject.Find("Plus01"));
        Game.Do("button Minus03");
        Assert.Equal("0", Game.Text("Count03"));
        Assert.Null(GameObject.Find("Minus03"));

        Game.Do("button Card12");
        Assert.Equal("--- 魔統兵 ---", Game.Text("Text_CardName"));
        Assert.Equal("EEFECT : １.【相手駒の破壊時】\n相手の泉に30ダメージを与える。", Game.Text("Text_CardEffect0"));
        Assert.Equal(("COST : 4", "HP : 60", "POWER : 40"), (Game.Text("Text_Cost"), Game.Text("Text_HP"), Game.Text("Text_Power")));

        Game.Do("type InputField_DeckName MyDeck");
        Game.Do("button Button_Save");
        var saved = JsonUtility.FromJson<DeckRegistration.Deck>(File.ReadAllText(Game.DataFile("DeckData_Custom.json")));
        Assert.Equal("MyDeck", saved.name);
        Assert.Equal((1, 3), (saved.cards[1].cardID, saved.cards[1].card_number));

        // Saving with a blank name still writes the file, which then holds the string "empty".
        Game.Do("type InputField_DeckName ");
        Game.Do("button Button_Save");
        Assert.Contains("\"empty\"", File.ReadAllText(Game.DataFile("DeckData_Custom.json")));
    }

    [Fact]
    public void CardDeckManagerFindsDecksAndWritesThemBackReadable()
    {
        Game.Start();
        Game.Do("button Button_DeckRegister");
        Game.Frame();
        var before = Game.Find<CardDeckManager>("CardDeckManager").getDecks();
        // Deck 2 is compared as its joined list of numbers, and an unknown deck number such as 99
        // gives null.
        Assert.Equal("2,0,3,3,3,4,3,8,2,10,2,13,2,14,2,24,2,27,1", string.Join(",", Game.Find<CardDeckManager>("CardDeckManager").getDeck(2)));
        Assert.Null(Game.Find<CardDeckManager>("CardDeckManager").getDeck(99));

        // After key A and a round trip through the title screen, the decks read back must equal
        // the ones read before.
        Game.Do("key A");
        Game.Do("button Button_Title");
        Game.Frame();
        Game.Do("button Button_DeckRegister");
        Game.Frame();
        Game.Frame();
        var after = Game.Find<CardDeckManager>("CardDeckManager").getDecks();
        Assert.Equal(before, after);
        Assert.Equal("2,0,3,3,3,4,3,8,2,10,2,13,2,14,2,24,2,27,1", string.Join(",", Game.Find<CardDeckManager>("CardDeckManager").getDeck(2)));
    }
}
