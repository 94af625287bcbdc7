using UnityEngine;

/// <summary>Reaches the Battle scene as a player does: Title, Preparetion, decks, sortie.</summary>
static class Battle
{
    public static void Enter(int myDeck = 1, int enDeck = 1, int seed = 1)
    {
        Game.Start(seed);
        Game.Do("button Button_Start");
        Game.Do($"select Dropdown_MyDeck {myDeck}");
        Game.Do($"select Dropdown_EnDeck {enDeck}");
        Game.Do("button Button_Sortie");
        Game.WaitFor(() => GameObject.Find("GameManagers") != null && GameObject.Find("Text_Message") != null);
        Game.Wait(0.1f);
    }
}
