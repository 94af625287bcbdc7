/*
 * Represents one card row in the deck editor. It holds a card id and a copy count kept between 0
 * and 3 by the buttons. In Awake it looks up the card's character data by id and finds the
 * DeckRegistration object by name. Clicking the card sends its name, sprite, effects and stats to
 * that panel, and DeckRegistration reads or sets the count when saving or loading.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeckRegistrationNode : MonoBehaviour
{
    [SerializeField]
    private int                 card_id;
    [SerializeField]
    private Image               card;
    [SerializeField]
    private Image               incrementButton;
    [SerializeField]
    private Image               reduceButton;
    [SerializeField]
    private int                 card_number;
    [SerializeField]
    private TMP_Text            text_display_card_number;
    [SerializeField]
    private GameData.CharacterData     characterData;

    DeckRegistration    deckRegistration;

    [SerializeField]
    string[]    effect  =   new string[3];

    private void Awake()
    {
        var reader      =   new PieceInfoReader();
        characterData   =   reader.getCharacterData( card_id );
        // Needs a scene object named exactly "DeckRegistration"; Awake runs before any click or
        // setCardNumber call, so the reference is ready for them.
        deckRegistration    =   GameObject.Find( "DeckRegistration" ).GetComponent<DeckRegistration>();
    }

    void Start()
    {
        updateText();
        updateButton();
        setImage();
        
    }

    public  void    clickedCard()
    {
        string  CardName        =   characterData.name;
        int     cost            =   characterData.cost;
        int     hp              =   characterData.hp;
        int     power           =   characterData.power;

        // The effect array comes from the inspector and must hold three strings for setCardEffect.
        deckRegistration.activate_CardInfo( CardName, card.sprite, effect, cost, hp, power );
    }

    private void updateText()
    {
        text_display_card_number.text   =   card_number.ToString();
    }
    private void updateButton() 
    {
        // At 3 the increment button hides, and at 0 the reduce button hides; counts in between
        // show both.
        incrementButton.gameObject.SetActive( card_number == 3 ? false : true );
        reduceButton.gameObject.SetActive( card_number == 0 ? false : true );
    }

    public  void    incrementCardNumber()
    {
        if ( card_number < 3)
        {
            card_number++;
            updateText();
        }
        updateButton();
    }
    public  void    reduceCardNumber() 
    {
        if ( card_number > 0)
        {
            card_number--;
            updateText();
        }
        updateButton();
    }

    public  int     getCardID()
    {
        return  card_id;
    }
    public  int     getCardNumber()
    {
        return  card_number;
    }

    public  void    setCardNumber( int num )
    {
        // No range check is made, so a loaded 5 is shown as is with both buttons visible;
        // increment does nothing until the count drops below 3.
        card_number     =   num;
        updateText();
        updateButton();
    }

    private void    setImage()
    {
        card.sprite     =   characterData.sprite;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
