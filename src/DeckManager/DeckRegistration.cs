/*
 * Edits and stores one custom deck as JSON under Application.dataPath/Resources. On Start it reads
 * the saved file and pushes each saved card count into the node at the same list position.
 * SaveCardDecks rebuilds the deck from every node's id and count plus the name typed in the input
 * field, then overwrites the file. It also fills and toggles the shared card info panel that nodes
 * call when clicked.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeckRegistration : MonoBehaviour
{
    /// <summary>
    /// Deck型オブジェクトの引数
    /// </summary>
    [System.Serializable]
    public class Card
    {
        public  int    cardID;
        public  int    card_number;
    }
    [System.Serializable]
    public class Deck
    {
        public  int         deckID;
        public  string      name    =   "sample";
        public  List<Card>  cards   =   new List<Card>();
    }
    [SerializeField]
    public Deck deck    =   new Deck();

    [SerializeField]
    private TMP_Dropdown    dropdown;
    [SerializeField]
    private TMP_InputField  inputField;
    [SerializeField]
    private List<DeckRegistrationNode>  nodes   =   new List<DeckRegistrationNode>();
    [SerializeField]
    private GameObject                  CardInfomation;

    private string  _dataPath;

    private void Awake()
    {
        // The same path is the default deck and dropdown index 0 in PrepareManager, so saves here
        // are what that screen reads as the custom deck.
        _dataPath   =   Application.dataPath + "/Resources/DeckData_Custom.json";
        DebugLog( string.Format( "_dataPath = {0}", _dataPath ));
    }

    // Start is called before the first frame update
    void Start()
    {
        LoadCardDecks();
    }

    void Update()
    {
    }

    /// <summary>
    /// Log
    /// </summary>
    /// <param name="log"> 記録文章 </param>
    private void DebugLog( string log )
    {
        Debug.Log( "<color=#06d6a0>[DeckRegistration] " + log + "</color> " );
    }

    /// <summary>
    /// _dataPathにセーブされているもので上書き
    /// </summary>
    private void OnLoad()
    {
        //  ファイルの有無
        if ( !File.Exists( _dataPath ))     return;

        // Jsonファイルを読み込み
        string  json=   File.ReadAllText( _dataPath );

        //  Deckをこれに上書き
        Deck    d   =   JsonUtility.FromJson<Deck>( json );
        // When the file is missing, the method returns earlier and deck keeps its field
        // initializer value with an empty card list.
        deck    =   d;
    }

    /// <summary>
    /// dataPathにセーブする。
    /// </summary>
    private void OnSave()
    {
        //  ファイル化
        var json    =   JsonUtility.ToJson( deck, true );
        // Jsonファイルを出力
        File.WriteAllText( _dataPath, json );
    }

    public  void    LoadCardDecks() 
    {
        OnLoad();

        // 数値受け継ぐ
        for (int i = 0; i < nodes.Count && i < deck.cards.Count; i++)
        {
            nodes[i].setCardNumber( deck.cards[i].card_number );
        }
    }

    public  void    SaveCardDecks()
    {
        // A fresh Deck leaves deckID at 0 and replaces the name, so nothing from the loaded deck
        // carries over.
        Deck    _deck   =   new Deck();

        // 名前に連動
        string  s   =   inputField.text;
        // An empty name field is saved as "empty" rather than an empty string.
        if (string.Equals( string.Empty, s ))
        {
            s = "empty";
        }
        _deck.name  =   s;

        //  参照
        for (int i = 0; i < nodes.Count; i++)
        {
            // 参照してCardに記載
            Card    card         =   new Card();
            card.cardID          =   nodes[i].getCardID();
            card.card_number     =   nodes[i].getCardNumber();

            // デッキの中身として代入
            _deck.cards.Add( card );
        }
        // deck must be replaced before OnSave, because OnSave serializes the field, not the local.
        deck            =   _deck;

        //  書き込み
        OnSave();
    }

    /// <summary>
    /// カードインフォの表示をアクティブにして、カードの情報を代入する。
    /// </summary>
    public  void    activate_CardInfo( string CardName, Sprite sprite, string[] effect, int cost, int hp, int power )
    {
        // The serialized GameObject must carry a CardInfomation component; the panel is filled
        // first and only then made visible.
        var info    =   CardInfomation.GetComponent<CardInfomation>();
        info.setCardName( CardName );
        info.setCardImage( sprite );
        info.setCardEffect( effect );
        info.setCOST( cost );
        info.setHP( hp );
        info.setPOWER( power );

        // アクティブ
        CardInfomation.SetActive( true );
    }
    /// <summary>
    /// カードインフォの表示をインアクティブにする。
    /// </summary>
    public  void    inactivate_CardInfo()
    {
        CardInfomation.SetActive( false );
    }
}
