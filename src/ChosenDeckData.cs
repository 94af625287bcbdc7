/*
 * Carries the chosen player and enemy deck file paths into the next scene. OnPrepared stores them
 * and marks the object to survive the load. The first sceneLoaded callback after that moves it
 * into the new active scene and unsubscribes, so it outlives exactly one load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public struct ChosenDeckPass
{
    public  string myDeck   { get; set; }
    public  string enDeck  { get; set; }
}

public class ChosenDeckData : MonoBehaviour
{
    public  ChosenDeckPass   deckPass;

    private void Start()
    {
    }
    public  void    OnPrepared( ChosenDeckPass pass )
    {
        deckPass    =   pass;

        DontDestroyOnLoad( gameObject );

        SceneManager.sceneLoaded    +=  OnBattleScene;
    }
    public  void    OnBattleScene( Scene next, LoadSceneMode mode )
    {
        SceneManager.MoveGameObjectToScene( gameObject, SceneManager.GetActiveScene() );

        SceneManager.sceneLoaded    -=  OnBattleScene;
    }
}
