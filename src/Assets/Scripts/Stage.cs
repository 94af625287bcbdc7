/*
 * Keeps an 8×8 table of the StageCell children of its object, filled in Start from each child's
 * world position, and passes highlight and mouse-over requests to the cell at board index [x][y].
 */
using UnityEngine;

/// <summary>
/// 盤面の管理者(8×8のマスを子に持つ "Stage" に付く)
/// </summary>
public class Stage : MonoBehaviour
{
    [SerializeField] GameObject indicatorPrefab;      //マスの強調表示
    [SerializeField] GameObject mouseIndicatorPrefab; //マウスが乗ったマスの表示

    StageCell[][] cells = new StageCell[8][];//ジャグ配列

    void Start()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = new StageCell[8];
        }
        foreach (Transform child in transform)
        {
            var cell = child.GetComponent<StageCell>();
            if (cell == null) continue;

            // The index is the truncated world x and z: a cell at (3.0, 0, 5.0) lands in [3][5],
            // and a truncated value outside 0 to 7 throws.
            Vector2 index = getIndex(child.gameObject);
            cells[(int)index.x][(int)index.y] = cell;
            cell.InstantiateIndicater(indicatorPrefab);
            cell.InstantiateMouseIndicater(mouseIndicatorPrefab);
        }
    }

    //表のtrueのマスを強調する
    public void OnIndicateArea(bool[][] table)
    {
        // Reads table[x][y] for all 64 cells, so the table must be 8 by 8 with x first, and every
        // slot needs a StageCell from Start.
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 8; y++)
            {
                cells[x][y].IndicateCell(table[x][y]);
            }
        }
    }

    //指定のマスを強調する
    public void OnIndicateSpot(Vector2Int cellPos)
    {
        cells[cellPos.x][cellPos.y].IndicateCell(true);
    }

    //強調をすべて消す
    public void OnHideArea()
    {
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 8; y++)
            {
                cells[x][y].IndicateCell(false);
            }
        }
    }

    public void MouseEnter(Vector2Int cellPos)
    {
        cells[cellPos.x][cellPos.y].MouseOnCell();
    }

    //マスの盤面上の番号
    public Vector2 getIndex(GameObject square)
    {
        var pos = square.transform.position;
        return new Vector2((int)pos.x, (int)pos.z);
    }
}
