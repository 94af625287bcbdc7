using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスの管理者(ステージに付く)
/// </summary>
public class StageManager : MonoBehaviour
{
    /// <summary>
    /// An 8x8 board indexed [x][y]. The inner arrays are created only in Start, so any Get or Set
    /// before Start throws. A cell outside 0..7 throws IndexOutOfRangeException.
    /// </summary>
    GameObject[][] stageMap = new GameObject[8][];//ジャグ配列

    public List<PieceWrapper> myPieceList = new();
    public List<PieceWrapper> enPieceList = new();

    List<GameObject> myTerminalList = new();
    List<GameObject> enTerminalList = new();
    /// <summary>
    /// Off-board parking spot for broken pieces.
    /// </summary>
    Vector3 STACK_PIECE_POS = new(-10, 0, 0);

    private Stage stage;//マス情報

    private Fountain myFoun;        //泉のゲームオブジェクト
    private Fountain comFoun;        //泉のゲームオブジェクト
    private Door myDoor;        //扉のゲームオブジェクト
    private Door comDoor;        //扉のゲームオブジェクト

    public bool isBorderActive;    //強調線のアクティブ制御


    void Start()
    {
        stage = GameObject.Find("Stage").GetComponent<Stage>();
        myFoun = GameObject.Find("MyFountain").GetComponent<Fountain>();
        comFoun = GameObject.Find("ComFountain").GetComponent<Fountain>();
        myDoor = GameObject.Find("MyDoor").GetComponent<Door>();
        comDoor = GameObject.Find("ComDoor").GetComponent<Door>();

        for (int i = 0; i < stageMap.Length; i++)
        {
            stageMap[i] = new GameObject[8];
        }
    }

    public GameObject GetObjectInCell(Vector2Int cellPos)
        => stageMap[cellPos.x][cellPos.y];

    public void SetObjectInCell(Vector2Int cellPos, GameObject obj)
        => stageMap[cellPos.x][cellPos.y] = obj;

    /// <summary>
    /// Whatever was in toCell is dropped from the map.
    /// </summary>
    public void MoveObjectInCell(Vector2Int fromCell, Vector2Int toCell)
    {
        var obj = GetObjectInCell(fromCell);
        SetObjectInCell(fromCell, null);
        SetObjectInCell(toCell, obj);
    }
    /// <summary>
    /// A plain swap. Only the object that came from cellPiece is told its new cell, so that object
    /// must carry a PieceWrapper.
    /// </summary>
    public void ExchangeObjects(Vector2Int cellFoun, Vector2Int cellPiece)
    {
        var obj1 = GetObjectInCell(cellFoun);
        var obj2 = GetObjectInCell(cellPiece);
        SetObjectInCell(cellFoun, obj2);
        SetObjectInCell(cellPiece, obj1);
        obj2.GetComponent<PieceWrapper>().OnExchangePos(cellFoun);
    }
    public FountainData GetFountainData(bool isMine)
    {
        return isMine ? myFoun.data : comFoun.data;
    }

    public Vector2Int GetDoorCellPos(bool isMine)
    {
        return isMine ? myDoor.cellPos : comDoor.cellPos;
    }
    /// <summary>
    /// Returns an empty string for an empty cell. Fountains and doors are recognised by their
    /// GameObject names. Any other object is read as a piece.
    /// </summary>
    public string GetObjectInCellStr(Vector2Int cellPos)
    {
        string result = "";

        var obj = GetObjectInCell(cellPos);

        if (obj == null)
            return result;

        switch (obj.name)
        {
            case "MyFountain":
                result = "自分 の 泉";
                break;
            case "ComFountain":
                result = "相手 の 泉";
                break;
            case "MyDoor":
                result = "自分 の 扉";
                break;
            case "ComDoor":
                result = "相手 の 扉";
                break;
            default:
                result = "";
                break;

        }
        // Any name not matched above is treated as a piece, so the object must carry a
        // PieceWrapper.
        if (result.Equals(""))
        {
            //object名は「自分のユニット名」と表示する
            var p = obj.GetComponent<PieceWrapper>().data;
            return (p.isMyPiece ? "自分" : "相手") + " の " + p.name;

        }
        return result;
    }

    /// <summary>
    /// Routing depends on the scene object names. Renaming a fountain or door sends its clicks to
    /// the piece handler instead.
    /// </summary>
    public void InvokeCellClicked(Vector2Int cellPos)
    {
        var obj = GetObjectInCell(cellPos);
        if (obj == null)
        {
            BattleObserver.Invoke_OnCellClicked(cellPos);
            return;
        }

        switch (obj.name)
        {
            case "MyFountain":
                BattleObserver.Invoke_OnFounClicked(myFoun.data);
                break;
            case "ComFountain":
                BattleObserver.Invoke_OnFounClicked(comFoun.data);
                break;
            case "MyDoor":
                BattleObserver.Invoke_OnDoorClicked(myDoor.GetDoorData());
                break;
            case "ComDoor":
                BattleObserver.Invoke_OnDoorClicked(comDoor.GetDoorData());
                break;
            default:
                BattleObserver.Invoke_OnPieceClicked(obj.GetComponent<PieceWrapper>().data);
                break;
        }
    }

    public void InvokeCellClicked(PieceData piece)
    {
        BattleObserver.Invoke_OnPieceClicked(piece);
    }

    public void InvokeCellClicked(FountainData foun)
    {
        BattleObserver.Invoke_OnFounClicked(foun);
    }
    public void InvokeCellEnter(Vector2Int CellPos)
    {
        MouseEnter(CellPos);
    }

    /// <summary>
    /// The piece's GameObject must already be stored at piece.cellPos.
    /// </summary>
    public void OnSummonSuccess(PieceData piece)
    {
        var list = piece.isMyPiece ? myPieceList : enPieceList;
        list.Add(GetObjectInCell(piece.cellPos).GetComponent<PieceWrapper>());
    }

    //駒が破壊されたとき、クラスのリストから切り離してアクセスできないようにする。
    public void DeactivePiece(PieceData piece)
    {
        var list = piece.isMyPiece ? myPieceList : enPieceList;
        var terminal = piece.isMyPiece ? myTerminalList : enTerminalList;
        // The object is read before its cell is cleared. It is parked and disabled rather than
        // destroyed, and kept in the terminal list.
        var obj = GetObjectInCell(piece.cellPos);
        SetObjectInCell(piece.cellPos, null);
        list.Remove(obj.GetComponent<PieceWrapper>());
        terminal.Add(obj);
        obj.transform.position = STACK_PIECE_POS;
        obj.SetActive(false);
    }

    /// <summary>
    /// Scans from the row in front of cellPos toward the board middle (rows 0..3 for mine, 4..7 for
    /// the opponent). Each row yields the straight-ahead cell and two diagonals that widen by one
    /// per row. Example, mine at (3,0): front (3,1),(3,2),(3,3); left (2,1),(1,2),(0,3); right
    /// (4,1),(5,2),(6,3). For the opponent sign is negative, so left and right are mirrored. The
    /// starting row is never included. If cellPos is already past the middle, all lists stay empty.
    /// </summary>
    public ProtectingCells GetProtectingCells(Vector2Int cellPos, bool isMine)
    {
        ProtectingCells cells = new();
        int sign = isMine ? 1 : -1;
        Vector2Int cell = cellPos + new Vector2Int(0, sign);
        Limit lim = isMine ? new Limit(0, 3) : new Limit(4, 7);
        while (isMine ? cell.y < 4 : cell.y > 3)
        {
            // Despite its name, CheckOutOfRange returns true when the cell lies inside lim.
            if (CheckOutOfRange(cell, lim))
            {
                cells.frontCells.Add(cell);
            }
            var c = new Vector2Int(cell.x - sign, cell.y);
            if (CheckOutOfRange(c, lim))
            {
                cells.leftCells.Add(c);
            }
            c = new Vector2Int(cell.x + sign, cell.y);
            if (CheckOutOfRange(c, lim))
            {
                cells.rightCells.Add(c);
            }
            // sign is the distance from cellPos, not just a direction. It sets both the row and
            // the diagonal offset.
            sign += isMine ? 1 : -1;
            cell = cellPos + new Vector2Int(0, sign);
        }
        var foun = isMine ? myFoun : comFoun;
        var door = isMine ? myDoor : comDoor;
        //泉と扉がある方向は堅さを大きく加算
        for (int i = 0; i < cells.frontCells.Count; i++)
        {
            if (foun.data.cellPos == cells.frontCells[i])
            {
                cells.frontHardness += 1000;
                break;
            }
            if (door.cellPos == cells.frontCells[i])
            {
                cells.frontHardness += 1000;
                break;
            }
        }
        for (int i = 0; i < cells.leftCells.Count; i++)
        {
            if (foun.data.cellPos == cells.leftCells[i])
            {
                cells.leftHardness += 1000;
                break;
            }
            if (door.cellPos == cells.leftCells[i])
            {
                cells.leftHardness += 1000;
                break;
            }
        }
        for (int i = 0; i < cells.rightCells.Count; i++)
        {
            if (foun.data.cellPos == cells.rightCells[i])
            {
                cells.rightHardness += 1000;
                break;
            }
            if (door.cellPos == cells.rightCells[i])
            {
                cells.rightHardness += 1000;
                break;
            }
        }

        //駒を探して、いる方向の堅さにHPを加算
        List<PieceWrapper> pieces = isMine ? myPieceList : enPieceList;
        Debug.Log($"isMine:{isMine} 駒は{pieces.Count}つ");
        // The three directions never share a cell, since each has a different x offset. Each piece
        // therefore adds its HP to at most one of them.
        for (int i = 0; i < pieces.Count; i++)
        {
            bool flag = false;
            //正面
            for (int j = 0; j < cells.frontCells.Count; j++)
            {
                if (pieces[i].data.cellPos == cells.frontCells[j])
                {
                    cells.frontHardness += pieces[i].data.HP;
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                continue;
            }
            //左寄り
            for (int j = 0; j < cells.leftCells.Count; j++)
            {
                if (pieces[i].data.cellPos == cells.leftCells[j])
                {
                    cells.leftHardness += pieces[i].data.HP;
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                continue;
            }
            //右寄り
            for (int j = 0; j < cells.rightCells.Count; j++)
            {
                if (pieces[i].data.cellPos == cells.rightCells[j])
                {
                    cells.rightHardness += pieces[i].data.HP;
                    flag = true;
                    break;
                }
            }

        }
        Debug.Log($"LEFT{cells.leftHardness}, FRONT{cells.frontHardness}, RIGHT{cells.rightHardness}");
        return cells;
    }
    /// <summary>
    /// Rows run temae..oku inclusive. Columns are always 0..7.
    /// </summary>
    struct Limit
    {
        public int oku;
        public int temae;
        public int left;
        public int right;
        public Limit(int temae, int oku)
        {
            this.temae = temae;
            this.oku = oku;
            this.left = 0;
            this.right = 7;
        }
    }
    /// <summary>
    /// 範囲外ならFALSE
    /// </summary>
    /// <param name="target"></param>
    /// <param name="lim"></param>
    /// <returns></returns>
    private bool CheckOutOfRange(Vector2Int target, Limit lim)
    {
        if (target.x < lim.left)
        {
            return false; //左
        }
        else if (lim.right < target.x)
        {
            return false; //右
        }
        else if (target.y < lim.temae)
        {
            return false; //手前
        }
        else if (lim.oku < target.y)
        {
            return false; //奥
        }
        return true;
    }
    /// <summary>
    /// The cell at piece.cellPos must hold an object with a PieceWrapper.
    /// </summary>
    public void IndicateArea(PieceData piece, bool isMoving)
    {
        var temp = GetObjectInCell(piece.cellPos);
        if (isMoving)
        {
            var tableIm = temp.GetComponent<PieceWrapper>().GetMoveTable();
            stage.OnIndicateArea(tableIm);
        }
        else
        {
            var tableAt = temp.GetComponent<PieceWrapper>().GetAttackTable();
            stage.OnIndicateArea(tableAt);
        }
    }

    public void IndicateSpot(Vector2Int cellPos)
    {
        stage.OnIndicateSpot(cellPos);
    }

    public void HideArea()
    {
        stage.OnHideArea();
    }

    void MouseEnter(Vector2Int cellPos)
    {
        stage.MouseEnter(cellPos);
    }
}

public class ProtectingCells
{
    public List<Vector2Int> frontCells;
    public List<Vector2Int> leftCells;
    public List<Vector2Int> rightCells;
    public int frontHardness;
    public int leftHardness;
    public int rightHardness;
    public ProtectingCells()
    {
        frontCells = new List<Vector2Int>();
        leftCells = new List<Vector2Int>();
        rightCells = new List<Vector2Int>();
        frontHardness = 0;
        leftHardness = 0;
        rightHardness = 0;
    }
    public List<Vector2Int> GetAllCells()
    {
        var l = new List<Vector2Int>(frontCells);
        l.AddRange(leftCells);
        l.AddRange(rightCells);

        return l;
    }
    /// <summary>
    /// A zero hardness counts as 1 so an empty direction doesn't zero the product. Example: front
    /// 1000, left 0, right 5 gives 1000*1*5 = 5000.
    /// </summary>
    public int GetAllHardness()
    {
        int fr = frontHardness != 0 ? frontHardness : 1;
        int le = leftHardness != 0 ? leftHardness : 1;
        int ri = rightHardness != 0 ? rightHardness : 1;
        return Mathf.Abs(fr * le * ri);
    }
}
