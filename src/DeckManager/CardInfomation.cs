/*
 * Fills a card detail panel from values passed in by DeckRegistration.activate_CardInfo. Each
 * setter writes one labelled string into its assigned TextMeshPro field or image, and nothing is
 * cached or computed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CardInfomation : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI    CardName_Text   =   new TextMeshProUGUI();
    [SerializeField]
    private List<TextMeshProUGUI>   CardEffect_Text   =   new List<TextMeshProUGUI>();
    [SerializeField]
    private TextMeshProUGUI    COST_Text   =   new TextMeshProUGUI();
    [SerializeField]
    private TextMeshProUGUI    HP_Text   =   new TextMeshProUGUI();
    [SerializeField]
    private TextMeshProUGUI    POWER_Text   =   new TextMeshProUGUI();
    [SerializeField]
    private Image               CardImage;

    public  void    setCardName( string CardName )
    {
        // For example, "Pawn" is shown as "--- Pawn ---".
        CardName_Text.text  =   "--- " + CardName + " ---";
    }

    public  void    setCardImage( Sprite sprite )
    {
        CardImage.sprite = sprite;
    }

    public  void    setCardEffect( string[] effect )
    {
        // The effect array and the CardEffect_Text list each need at least three entries here, or
        // indexing throws; extra entries are ignored.
        CardEffect_Text[0].text =   "EEFECT : " + effect[0];
        CardEffect_Text[1].text =   "EEFECT : " + effect[1];
        CardEffect_Text[2].text =   "EEFECT : " + effect[2];
    }
    public  void    setCOST( int cost )
    {
        // Writes e.g. "COST : 4"; the HP and POWER setters below follow the same pattern.
        COST_Text.text  =   "COST : " + cost.ToString();
    }
    public  void    setHP( int hp )
    {
        HP_Text.text    =   "HP : " + hp.ToString();
    }
    public  void    setPOWER( int power )
    {
        POWER_Text.text =   "POWER : " + power.ToString();
    }

    //--<MonoBehaviour>--
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
