/*
 * Sets up a hand card for either side. Initialize gives it the next per-side card number from
 * static counters, gets its character data from the PieceInfoReader on "GameManagers", and awaits
 * its material by character ID before naming, parenting and rotating the object. Dragging an own
 * card scrolls its whole hand, and clicking any card passes its data to BattleObserver.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;

public struct HandCardData
{
    public bool isMyCard;
    public int cardID;
    public int charaID;

    public GameData.CharacterData characterData;

    public HandCardData(bool isMyCard, int cardID, int charaID, GameData.CharacterData characterData)
    {
        this.isMyCard = isMyCard;
        this.cardID = cardID;
        this.charaID = charaID;
        this.characterData = characterData;
    }
}

public class HandCard : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public static int myCardNumber = 0;
    public static int enCardNumber = 0;

    public HandCardData data;

    //-----# 生成した味方、敵情報によって情報を格納 #-----

    public async Task<GameObject> Initialize(int id, bool isMyDoor)
    {
        data = new HandCardData();

        data.isMyCard = isMyDoor;

        if (data.isMyCard)
        {
            // The number is taken before the await, so cards initialized at the same time still
            // get distinct numbers.
            data.cardID = myCardNumber;
            myCardNumber++;
        }
        else
        {
            data.cardID = enCardNumber;
            enCardNumber++;
        }
        data.charaID = id;

        PieceInfoReader PieceInfoRead = GameObject.Find("GameManagers").GetComponent<PieceInfoReader>();
        data.characterData = PieceInfoRead.getCharacterData(data.charaID);

        // The ID is padded to two digits, so charaID 7 loads "CardMat_07".
        var handle
            = Addressables.LoadAssetAsync<Material>("CardMat_" + data.charaID.ToString("00"));
        await handle.Task;

        var img = transform.GetChild(1).gameObject.GetComponent<MeshRenderer>();
        img.material = handle.Result;

        gameObject.name = data.isMyCard ? "MyHand" + data.cardID.ToString("00") : "EnHand" + data.cardID.ToString("00");
        transform.parent =
            data.isMyCard ? GameObject.Find("MyHandCards").transform : GameObject.Find("EnHandCards").transform;
        transform.localEulerAngles = data.isMyCard ? Vector3.zero : new Vector3(0, 180, 0);

        return gameObject;
    }

    //-----# ドラッグ（スクロール） #-----

    public void OnDrag(PointerEventData eventData)
    {
        if (data.isMyCard)
        {
            // Moving the parent scrolls the whole hand. A 64-pixel drag moves it 0.1 units along
            // X.
            transform.parent.position += new Vector3(eventData.delta.x / 640, 0, 0);
        }
    }

    //-----# クリック #-----

    public void OnPointerClick(PointerEventData eventData)
    {
        BattleObserver.Invoke_OnCardClicked(data);
    }

}
