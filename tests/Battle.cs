using System.IO;
using System.Linq;
using GameData;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>Reaches the Battle scene as a player does: Title, Preparetion, decks, sortie.</summary>
static class Battle
{
    /// <summary>Decks: 0 Custom, 1 Shogi, 2 Chess, 3 White, 4 Black; a custom deck may be given as card ids.</summary>
    public static void Enter(int myDeck = 1, int enDeck = 1, int seed = 1, params int[] customDeck)
    {
        // Set-up always starts from Game.Start, so a second call in one test begins a new run from
        // the Title scene.
        Game.Start(seed);
        // Each id becomes its own entry with one copy, so a repeated id gives several entries. The
        // file is written before Button_Start so it exists when deck 0 (Custom) is chosen.
        if (customDeck.Length > 0)
        {
            var deck = new DeckRegistration.Deck { name = "Test" };
            foreach (var id in customDeck) deck.cards.Add(new DeckRegistration.Card { cardID = id, card_number = 1 });
            File.WriteAllText(Game.DataFile("DeckData_Custom.json"), JsonUtility.ToJson(deck));
        }
        Game.Do("button Button_Start");
        Game.Do($"select Dropdown_MyDeck {myDeck}");
        Game.Do($"select Dropdown_EnDeck {enDeck}");
        Game.Do("button Button_Sortie");
        // Text_Message is needed as well as GameManagers, because the set-up prompts are read from
        // it.
        Game.WaitFor(() => GameObject.Find("GameManagers") != null && GameObject.Find("Text_Message") != null);
        Game.Wait(0.1f);
    }

    /// <summary>Places my fountain and door, then waits for my first summon phase.</summary>
    public static void Start(int myDeck = 1, int enDeck = 1, int seed = 1, params int[] customDeck)
    {
        Enter(myDeck, enDeck, seed, customDeck);
        // The first click places my fountain and the second places my door. Swapping these cells
        // puts the fountain at (6,1) and breaks the cell checks in other tests.
        Game.Do("click Cell_3_1");
        Game.Do("click Cell_6_1");
        WaitForPhase("自分のターン\n召喚フェーズ");
        Game.Wait(0.1f);
    }

    public static void WaitForPhase(string turnText, float seconds = 10) => Game.WaitFor(() => GameObject.Find("Text_Turn")?.GetComponent<TMPro.TMP_Text>().text == turnText, seconds);

    /// <summary>Ends my summon and attack phases and waits until COM's turn is over.</summary>
    public static void PassTurn()
    {
        Game.Do("button Button_Phase");
        EndTurn();
    }

    /// <summary>From my attack phase: ends it and waits until COM's turn is over.</summary>
    public static void EndTurn()
    {
        Game.Do("button Button_Phase");
        WaitForPhase("相手のターン\n召喚フェーズ");
        // COM's whole turn must fit in this wait, hence 90 s rather than the default 10 s.
        WaitForPhase("自分のターン\n召喚フェーズ", 90);
    }

    public static StageManager StageMng => Game.Find<StageManager>("GameManagers");

    public static Fountain Fountain(bool mine) => Game.Find<Fountain>(mine ? "MyFountain" : "ComFountain");

    public static Door Door(bool mine) => Game.Find<Door>(mine ? "MyDoor" : "ComDoor");

    /// <summary>
    /// Sorted by x, so index 0 is the leftmost card. Tests pick cards by that index.
    /// </summary>
    public static HandCard[] Hand(bool mine) => Object.FindObjectsOfType<HandCard>().Where(h => h.data.isMyCard == mine).OrderBy(h => h.transform.localPosition.x).ToArray();

    /// <summary>Summons the first hand card of the given id: click it, 召喚, click the cell.</summary>
    public static void Summon(int charaID, int x, int y)
    {
        // First throws if no card of that id is in my hand.
        Game.Do("click " + Hand(true).First(h => h.data.charaID == charaID).name);
        Game.Do("button Button_Excute");
        Game.Do($"click Cell_{x}_{y}");
    }

    /// <summary>A piece made as Door.SummonPiece makes it, with the given areas.</summary>
    public static PieceWrapper Place(bool mine, int x, int y, AreaData move = default, AreaData attack = default, int hp = 50)
    {
        var prefab = Addressables.LoadAssetAsync<GameObject>("pref_piece00").Result.GetComponent<PieceWrapper>();
        var chara = new CharacterData { name = "テスト", hp = hp, power = 10, moveArea = move, attackArea = attack };
        var piece = Object.Instantiate(prefab);
        piece.Initialize(new HandCardData(mine, 0, 0, chara), new Vector2Int(x, y));
        // The cell is filled before the summon is reported. Move and attack tables read pieces
        // from their cells.
        StageMng.SetObjectInCell(new Vector2Int(x, y), piece.gameObject);
        StageMng.OnSummonSuccess(piece.data);
        Game.Frame();
        return piece;
    }

}
