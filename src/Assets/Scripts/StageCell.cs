using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 棋兵情報(マスに付く)
/// </summary>
public class StageCell : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    StageManager StageMng;
    private GameObject ind;
    private GameObject mo;
    private Renderer moRend;

    public Vector2Int cellPos;


    void Start()
    {
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();
        // Cell coordinates are the world x and z truncated to int, so cells must sit on whole-unit
        // positions. A cell at x 2.9 reads as column 2.
        cellPos = new Vector2Int((int)transform.position.x, (int)transform.position.z);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        StageMng.InvokeCellClicked(cellPos);
    }

    //ホバーで反応する
    public void OnPointerEnter(PointerEventData eventData)
    {
        StageMng.InvokeCellEnter(cellPos);
    }

    public void InstantiateIndicater(GameObject prefab)
    {
        ind = GameObject.Instantiate(prefab);
        ind.transform.parent = this.transform;
        // Sits 0.01 above the cell, higher than the hover marker at 0.005, so the two markers
        // never occupy the same plane.
        ind.transform.localPosition = new Vector3(0, 0.01f, 0);
        ind.transform.localScale = Vector3.one;
        ind.SetActive(false);

    }
    public void InstantiateMouseIndicater(GameObject prefab)
    {
        mo = GameObject.Instantiate(prefab);
        mo.transform.parent = this.transform;
        mo.transform.localPosition = new Vector3(0, 0.005f, 0);
        mo.transform.localScale = Vector3.one;
        moRend = mo.GetComponent<Renderer>();
        // Starts fully transparent so the marker stays invisible until MouseOnCell fades it in.
        moRend.material.DOFade(0, 0);
        mo.SetActive(false);
    }

    public void IndicateCell(bool value)
    {
        ind.SetActive(value);
    }
    public void MouseOnCell()
    {
        mo.SetActive(true);
        // Each hover starts a new sequence: alpha snaps to 1, fades to 0 over 0.3 s, then the
        // marker is hidden.
        DOTween.Sequence()
            .Append(moRend.material.DOFade(1, 0))
            .Append(moRend.material.DOFade(0, 0.3f))
            .AppendCallback(() => { mo.SetActive(false); });
    }
}
