/*
 * Drives the pre-battle deck selection screen. Two dropdown handlers map indexes 0–4 to deck JSON
 * paths for the player and the enemy. The check buttons read the chosen file and list every card
 * with a count above zero in a fading window. OnPrepared hands both paths to ChosenDeckData. Start
 * must run first, because it finds the window objects by name, hides the window and defaults both
 * paths to the custom deck.
 */
using System.IO;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PrepareManager : MonoBehaviour
{
    //  ＊＊＊出撃ボタンに Prepared を実行させてください。＊＊＊
    public  ChosenDeckPass  deckPass;

    PieceInfoReader         PIR;

    GameObject              objWindow;
    CanvasGroup             groupWindow;
    TextMeshProUGUI         tmproWindow;

    // Start is called before the first frame update
    void Start()
    {
        // PieceInfoReader must be on this same GameObject; DeckCheck uses it to turn card ids into
        // names.
        PIR         =   this.gameObject.GetComponent<PieceInfoReader>();
        objWindow   =   GameObject.Find( "DeckWindow" );
        groupWindow =   objWindow.GetComponent<CanvasGroup>();
        // A zero-duration fade sets alpha to 0 at once, so the window starts invisible before
        // being deactivated.
        groupWindow.DOFade( 0f, 0 );
        tmproWindow =   GameObject.Find("Content_DeckWindow").GetComponent<TextMeshProUGUI>();
        objWindow.SetActive( false );
        deckPass.myDeck     =   Application.dataPath + "/Resources/DeckData_Custom.json";
        deckPass.enDeck     =   Application.dataPath + "/Resources/DeckData_Custom.json";
    }

    //--<連動（イベントトリガー）>--
    public  void    OnMyValueChanged( int value )
    {
        // For example, value 2 gives dataPath + "/Resources/DeckData_Chess.json"; any index
        // outside 0–4 leaves only dataPath, which DeckCheck's File.Exists check then rejects.
        deckPass.myDeck     =   Application.dataPath + (( value == 0 ) ? "/Resources/DeckData_Custom.json"
                            :   ( value == 1 ) ? "/Resources/DeckData_Shogi.json"
                            :   ( value == 2 ) ? "/Resources/DeckData_Chess.json"
                            :   ( value == 3 ) ? "/Resources/DeckData_White.json"
                            :   ( value == 4 ) ? "/Resources/DeckData_Black.json"
                            :   "")
                            ;
    }
    public  void    OnEnValueChanged( int value )
    {
        deckPass.enDeck     =   Application.dataPath + (( value == 0 ) ? "/Resources/DeckData_Custom.json"
                            :   ( value == 1 ) ? "/Resources/DeckData_Shogi.json"
                            :   ( value == 2 ) ? "/Resources/DeckData_Chess.json"
                            :   ( value == 3 ) ? "/Resources/DeckData_White.json"
                            :   ( value == 4 ) ? "/Resources/DeckData_Black.json"
                            :   "")
                            ;
    }

    public  void    OnMyDeckCheck()//   ボタンの OnClick() によるイベントトリガーに設定
    {
        DeckCheck( true );
    }
    public  void    OnEnDeckCheck()//   ボタンの OnClick() によるイベントトリガーに設定
    {
        DeckCheck( false );
    }
    private    void    DeckCheck( bool isMine )
    {
        string  _dataPath   =   isMine ? deckPass.myDeck : deckPass.enDeck;

        //  ファイルの有無
        if ( !File.Exists( _dataPath ))     return;

        // Jsonファイルを読み込み
        string  json            =   File.ReadAllText( _dataPath );

        //  デッキ一覧読み込み
        DeckRegistration.Deck   deck    =   JsonUtility.FromJson<DeckRegistration.Deck>( json );

        string      _lineBreak  =   "";
        for (int i = 0; i < deck.cards.Count; i++)
        {
            if ( deck.cards[i].card_number > 0 ) {

                // A card with count 2 adds its name, then "<indent=45%>× 2枚</indent>" and a
                // newline; cards with count 0 are skipped.
                _lineBreak    +=  string.Format( "{0}<indent=45%>× {1}枚</indent>\n", PIR.getCharacterData( deck.cards[i].cardID ).name, deck.cards[i].card_number );
            }
        }
        tmproWindow.text    =   _lineBreak;
        ShowDeckWindow();
    }

    public  void    OnPrepared()//   出撃ボタンのイベントトリガーに設定
    {
        // Requires a scene object named exactly "ChosenDeckData"; the struct is passed by value,
        // so later dropdown changes do not reach it.
        GameObject.Find("ChosenDeckData").GetComponent<ChosenDeckData>().OnPrepared( deckPass );
    }

    //--<非連動>--
    private    void    ShowDeckWindow()
    {
        objWindow.SetActive( true );
        groupWindow.DOFade( 1f, 0.3f );
    }
    public  void    HideDeckWindow()
    {
        // The window is deactivated only after the 0.3-second fade finishes, so it stays visible
        // while fading out.
        groupWindow.DOFade( 0f, 0.3f ).OnComplete( () =>
        {
            objWindow.SetActive( false );
        });
    }
}
