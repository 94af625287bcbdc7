/*
 * Holds a board piece's owner, character data and cell, and computes which cells of the 8 by 8
 * board it can move to and attack. Tables are bool[x][y] grids filled by check_Table. It either
 * walks rays forward, backward, sideways and diagonally for the counts in an AreaData, or marks
 * cells by Manhattan distance for unique areas. Cell occupancy comes from StageManager, so tables
 * are rebuilt on each query. Move and attack scans differ only in the Limit passed: moves stop
 * before any occupied cell and may be confined to the owner's half, while attacks include the
 * first occupied cell and span the whole board.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ユニットの挙動を管理するクラス
/// </summary>
public class PieceBase : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Start by a lookup on the GameManagers object; the table checks read cell
    /// occupancy through it.
    /// </summary>
    public StageManager StageMng;
    public EffectManager EffectMng;

    // pieceのデータを格納するもの
    public GameData.CharacterData characterData;
    // 召喚者
    public bool isMyPiece;
    // pieceのindexを格納するもの
    public Vector2Int pieceIndex;

    /// <summary>
    /// moveLimit and atkLimit are distinct instances. The check methods compare the passed Limit
    /// against them by reference to tell a move scan from an attack scan, even when both cover the
    /// same rows.
    /// </summary>
    private Limit moveLimit;
    private Limit atkLimit;
    /// <summary>
    /// Copied from StageManager once in Start and used only to choose the move limit.
    /// </summary>
    private bool isBorderActive;

    // piece移動可能情報のエリア
    [SerializeField] private bool[][] moveTable = new bool[8][];
    // piece攻撃可能情報のエリア
    [SerializeField] private bool[][] attackTable = new bool[8][];

    /// <summary>
    /// Selects which table OnDrawGizmos draws in the editor.
    /// </summary>
    enum DebugMode
    {
        off,
        viewMoveTable,
        viewAttackTable
    }
    [SerializeField] DebugMode debugMode = DebugMode.viewMoveTable;  // 情報可視化

    /// <summary>
    /// ユニット作成に使えるかもな
    /// </summary>
    public GameObject Initialize(HandCardData handCard, Vector2Int cellPos)
    {
        // Records the owner, character data and cell, places the piece at height 0.25 over the
        // cell, and turns the other side's pieces 180 degrees around world Y.
        isMyPiece = handCard.isMyCard;

        characterData = handCard.characterData;
        pieceIndex = cellPos;
        
        transform.position = new Vector3(cellPos.x, 0.25f, cellPos.y);
        if (!isMyPiece)
        {
            transform.Rotate(0, 180, 0, Space.World);
        }

        return gameObject;
    }
    /// <summary>
    /// ユニット作成に使えるかもな
    /// </summary>
    public GameObject InitializeToken(bool isMine, GameData.CharacterData charaData, Vector2Int cellPos)
    {
        // Same as Initialize, but takes the owner and character data directly instead of from hand
        // card data.
        isMyPiece = isMine;

        characterData = charaData;
        pieceIndex = cellPos;

        transform.position = new Vector3(cellPos.x, 0.25f, cellPos.y);
        if (!isMyPiece)
        {
            transform.Rotate(0, 180, 0, Space.World);
        }

        return gameObject;
    }

    private void Start()
    {
        // Tables are allocated and filled here, so pieceIndex and characterData must already be
        // set by Initialize or InitializeToken before the first frame.
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();

        isBorderActive = StageMng.isBorderActive;
        // The move limit depends on the owner and the border flag, so it is computed after both
        // are known.
        moveLimit = SetLimit();
        // Attacks always cover rows 0 to 7.
        atkLimit = new Limit(7,0);

        for (int i = 0; i < moveTable.Length; i++)
        {
            moveTable[i] = new bool[8];
        }
        for (int i = 0; i < attackTable.Length; i++)
        {
            attackTable[i] = new bool[8];
        }

        reset_Table(ref moveTable);
        check_Table(pieceIndex, ref moveTable, characterData.moveArea, moveLimit);

        reset_Table(ref attackTable);
        check_Table(pieceIndex, ref attackTable, characterData.attackArea, atkLimit);
    }

    //ゴーストから使る
    public (bool,bool) CheckAndRefleshTable(Vector2Int toIndex)
    {
        //変わってなかったらスキップ
        if (pieceIndex == toIndex) return (false, false);

        // The tables are rebuilt from the current cell, not from toIndex, so the result tells
        // whether toIndex is reachable from where the piece stands now. toIndex must lie within 0
        // to 7 on both axes, or the array lookup throws.
        reset_Table(ref moveTable);
        check_Table(pieceIndex, ref moveTable, characterData.moveArea, moveLimit);

        reset_Table(ref attackTable);
        check_Table(pieceIndex, ref attackTable, characterData.attackArea, atkLimit);

        ///移動先が範囲内か、攻撃可能か調べる
        bool isMovable = moveTable[toIndex.x][toIndex.y];
        bool isAttackable = attackTable[toIndex.x][toIndex.y];

        return (isMovable, isAttackable);

    }

    /// <summary>
    /// piece移動の基礎
    /// </summary>
    public void MoveBase(Vector2Int index, float moveTime)
    {
        //更新
        StageMng.MoveObjectInCell(pieceIndex, index);

        // StageMng is updated with the old index before pieceIndex changes, because the old index
        // names the source cell.
        pieceIndex = index;

        //指定のtimeで移動する
        Vector3 targetPos = GetTransformPositionByIndex(index);
        Debug.Log($"{targetPos} に移動します。");
        // The tween runs over moveTime seconds while pieceIndex already holds the new cell.
        transform.DOMove(targetPos, moveTime).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 移動の範囲を初期化するメソッド
    /// </summary>
    private void reset_Table(ref bool[][] table)
    {
        // Clears all 64 cells. Ray scans only set cells to true and unique scans skip some cells,
        // so stale marks would remain without this.
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 8; y++)
            {
                //設定されてる役割table[x][y]に対して初期化
                table[x][y] = false;
            }
        }
    }

    /// <summary>
    /// Walks up to length cells toward the opponent's side, +y for the owner's pieces and -y for
    /// the other side, stopping at the limit's rows. Empty cells are marked. On the first occupied
    /// cell, a move scan stops without marking it, while an attack scan marks it and stops. For
    /// example, the owner's piece at (3,1) with length 2 and an empty column marks (3,2) and (3,3).
    /// </summary>
    private void check_forward(Vector2Int nowIndex, ref bool[][] table, int length, Limit limit)
    {
        Vector2Int index = nowIndex;

        //コマの数だけ計算を繰り返す
        for (int i = 0; i < length; i++)
        {
            index.y += isMyPiece ? 1 : -1;

            //盤面の外に行くなら繰り返し中止
            if (index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    return;
                }
                else break;
            }

            //最終的にこちらに来ると結果的に計算する
            table[index.x][index.y] = true;

        }
    }

    /// <summary>
    /// Mirrors check_forward in the opposite y direction, with the same stop rules at the limit
    /// rows and at the first occupied cell.
    /// </summary>
    private void check_backward(Vector2Int nowIndex, ref bool[][] table, int length, Limit limit)
    {
        Vector2Int index = nowIndex;

        for (int i = 0; i < length; i++)
        {
            index.y -= isMyPiece ? 1 : -1;

            if (index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    break;
                }
                else break;
            }

            table[index.x][index.y] = true;
        }
    }

    /// <summary>
    /// Scans left and then right along the row, each for up to length cells within columns 0 to 7.
    /// A blocker ends only the direction it was met in, so the right scan still runs after the left
    /// one stops.
    /// </summary>
    private void check_side(Vector2Int nowIndex, ref bool[][] table, int length, Limit limit)
    {
        Vector2Int index = nowIndex;

        for (int i = 0; i < length; i++)
        {
            index.x--;

            if (index.x < limit.left) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    break;
                }
                else break;
            }

            table[index.x][index.y] = true;
        }

        index = nowIndex;

        for (int i = 0; i < length; i++)
        {
            index.x++;

            if (limit.right < index.x) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    return;
                }
                else break;
            }

            table[index.x][index.y] = true;
        }
    }

    /// <summary>
    /// Scans the two forward diagonals, left then right. Each step moves one column and one row
    /// toward the opponent, stopping at the board columns, the limit rows or the first occupied
    /// cell, which only an attack scan marks. For example, the owner's piece at (0,2) ends the left
    /// diagonal at once and, with length 1, marks (1,3) if it is empty.
    /// </summary>
    private void check_diagoFront(Vector2Int nowIndex, ref bool[][] table, int length, Limit limit)
    {
        Vector2Int index = nowIndex;

        //コマの数だけ計算を繰り返す
        for (int i = 0; i < length; i++)
        {
            index.x--;
            index.y += isMyPiece ? 1 : -1;

            //盤面の外に行くなら繰り返し中止
            if (index.x < limit.left || index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    break;
                }
                else break;
            }

            //最終的にこちらに来ると結果的に計算する
            table[index.x][index.y] = true;

        }

        //コマの数だけ計算を繰り返す
        index = nowIndex;
        for (int i = 0; i < length; i++)
        {
            index.x++;
            index.y += isMyPiece ? 1 : -1;

            //盤面の外に行くなら繰り返し中止
            if (limit.right < index.x || index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    return;
                }
                else break;
            }

            //最終的にこちらに来ると結果的に計算する
            table[index.x][index.y] = true;

        }
    }

    /// <summary>
    /// Same as check_diagoFront, but each step moves one row back toward the owner's side.
    /// </summary>
    private void check_diagoBack(Vector2Int nowIndex, ref bool[][] table, int length, Limit limit)
    {
        Vector2Int index = nowIndex;


        //コマの数だけ計算を繰り返す
        for (int i = 0; i < length; i++)
        {
            index.x--;
            index.y -= isMyPiece ? 1 : -1;

            //盤面の外に行くなら繰り返し中止
            if (index.x < limit.left || index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    break;
                }
                else break;
            }

            //最終的にこちらに来ると結果的に計算する
            table[index.x][index.y] = true;

        }

        //コマの数だけ計算を繰り返す
        index = nowIndex;
        for (int i = 0; i < length; i++)
        {
            index.x++;
            index.y -= isMyPiece ? 1 : -1;

            //盤面の外に行くなら繰り返し中止
            if (limit.right < index.x || index.y < limit.temae || limit.oku < index.y) break;

            if (StageMng.GetObjectInCell(index) != null)
            {
                //アタックだったらコマ一個足してbreak
                if (limit == atkLimit)
                {
                    table[index.x][index.y] = true;
                    return;
                }
                else break;
            }

            //最終的にこちらに来ると結果的に計算する
            table[index.x][index.y] = true;

        }
    }

    /// <summary>
    /// Marks cells inside the limit by Manhattan distance from nowIndex: within amount when
    /// isFilled, exactly amount otherwise, leaving occupied cells untouched in a move scan. The
    /// four cells exactly amount away in a straight line are then overwritten with true only when
    /// isStraight holds and, for a move scan, the cell is empty. For example, in an attack scan at
    /// (3,3) with amount 2 and not filled, (4,4) and (2,2) are marked, while (5,3) and (3,1) follow
    /// isStraight.
    /// </summary>
    private void check_unique(Vector2Int nowIndex, ref bool[][] table, int amount, bool isFilled, bool isStraight, Limit limit)
    {
        Vector2Int targetIndex = new Vector2Int();

        //繰り返し文で全マスを調べる
        for (targetIndex.x = limit.left; targetIndex.x <= limit.right; targetIndex.x++)
        {
            for (targetIndex.y = limit.temae; targetIndex.y <= limit.oku; targetIndex.y++)
            {
                //駒があるのが動きの時だったらスキップ
                if (StageMng.GetObjectInCell(targetIndex) != null && limit == moveLimit) continue;

                //距離を計算する
                Vector2Int diffIndex = new Vector2Int();
                diffIndex.x = Mathf.Abs(nowIndex.x - targetIndex.x);
                diffIndex.y = Mathf.Abs(nowIndex.y - targetIndex.y);

                //塗りつぶし
                if (isFilled)
                {
                    //塗りつぶし条件
                    table[targetIndex.x][targetIndex.y] = (diffIndex.x + diffIndex.y) <= amount;
                }
                else
                {
                    //通常配置距離
                    table[targetIndex.x][targetIndex.y] = (diffIndex.x + diffIndex.y) == amount;
                }
            }
        }

        //直線的に配置するなら
        if (nowIndex.x + amount <= limit.right)
        {
            //直線への配置
            table[nowIndex.x + amount][nowIndex.y] = isStraight && (limit != moveLimit || StageMng.GetObjectInCell(new Vector2Int(nowIndex.x + amount, nowIndex.y)) == null);
        }
        if (nowIndex.x - amount >= limit.left)
        {
            //直線への配置
            table[nowIndex.x - amount][nowIndex.y] = isStraight && (limit != moveLimit || StageMng.GetObjectInCell(new Vector2Int(nowIndex.x - amount, nowIndex.y)) == null);
        }
        if (nowIndex.y + amount <= limit.oku)
        {
            //直線への配置
            table[nowIndex.x][nowIndex.y + amount] = isStraight && (limit != moveLimit || StageMng.GetObjectInCell(new Vector2Int(nowIndex.x, nowIndex.y + amount)) == null);
        }
        if (nowIndex.y - amount >= limit.temae)
        {
            //直線への配置
            table[nowIndex.x][nowIndex.y - amount] = isStraight && (limit != moveLimit || StageMng.GetObjectInCell(new Vector2Int(nowIndex.x, nowIndex.y - amount)) == null);
        }


    }

    //実体関数
    private void check_Table(Vector2Int nowIndex, ref bool[][] table, GameData.AreaData areaData, Limit limit)
    {
        //ユニーク機能
        if (!areaData.isUnique)
        {
            // Ray results are combined by only ever setting cells true, so a cell reached from any
            // direction stays marked.
            check_forward(nowIndex, ref table, areaData.forward, limit);
            check_backward(nowIndex, ref table, areaData.backward, limit);
            check_side(nowIndex, ref table, areaData.side, limit);
            check_diagoFront(nowIndex, ref table, areaData.diagoFront, limit);
            check_diagoBack(nowIndex, ref table, areaData.diagoBack, limit);
        }
        else
        {
            // Unique areas replace the ray scan entirely, and the ray counts are not used.
            check_unique(nowIndex, ref table, areaData.amount, areaData.isFilled, areaData.isStraight, limit);
        }
    }

    /// <summary>
    /// Rebuilds the move table from the current cell and board state and returns the field array
    /// itself, so the caller holds the same array that later rebuilds overwrite.
    /// </summary>
    public bool[][] GetMoveTable()
    {
        ///表記を更新するために呼ぶ
        reset_Table(ref moveTable);
        check_Table(pieceIndex, ref moveTable, characterData.moveArea, moveLimit);

        return moveTable;
    }
    /// <summary>
    /// Same as GetMoveTable for the attack area, over the full board.
    /// </summary>
    public bool[][] GetAttackTable()
    {
        ///表記を更新するために呼ぶ
        reset_Table(ref attackTable);
        check_Table(pieceIndex, ref attackTable, characterData.attackArea, atkLimit);

        return attackTable;
    }
    /// <summary>
    /// Computes a move table as if the piece stood at fromIndex, writing into a fresh array and
    /// leaving the stored tables untouched; occupancy still comes from the current board.
    /// </summary>
    public bool[][] AssumeMoveTable(Vector2Int fromIndex)
    {
        bool[][] table = new bool[8][];
        for (int i = 0; i < table.Length; i++)
        {
            table[i] = new bool[8];
        }

        check_Table(fromIndex, ref table, characterData.moveArea, moveLimit);
        return table;
    }

    /// <summary>
    /// Same as AssumeMoveTable for the attack area; the fresh array needs no reset because new bool
    /// arrays start all false.
    /// </summary>
    public bool[][] AssumeAttackTable(Vector2Int fromIndex)
    {
        bool[][] table = new bool[8][];
        for (int i = 0; i < table.Length; i++)
        {
            table[i] = new bool[8];
        }
        check_Table(fromIndex, ref table, characterData.attackArea, atkLimit);
        return table;
    }

    /// <summary>
    /// Draws a translucent cube over each of the 64 cells in the editor, red or green for marked
    /// cells of the selected table and blue for the rest. It draws nothing until Start has
    /// allocated the rows.
    /// </summary>
    void OnDrawGizmos()
    {
        //DebugModeOff
        if (debugMode == DebugMode.off) return;

        bool[][] currentTable = debugMode == DebugMode.viewAttackTable ? attackTable : moveTable;
        if (currentTable[0] == null) return;
        Color color = debugMode == DebugMode.viewAttackTable ? new Color(1.0f, 0.0f, 0.0f, 0.5f) : new Color(0.0f, 1.0f, 0.0f, 0.5f);

        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Gizmos.color = currentTable[i][j] ? color : new Color(0.0f, 0.0f, 1.0f, 0.5f);
                Gizmos.DrawCube(new Vector3(i, 0, j), new Vector3(1, 1, 1));
            }
        }
    }

    /// <summary>
    /// Truncates toward zero, so a world x of 2.9 gives column 2, not 3.
    /// </summary>
    public Vector2Int GetIndexByTransformPosition(Vector3 pos)
    {
        return new Vector2Int((int)pos.x, (int)pos.z);
    }

    /// <summary>
    /// Inverse of the cell mapping, at the piece height of 0.25 used by Initialize.
    /// </summary>
    public Vector3 GetTransformPositionByIndex(Vector2Int index)
    {
        return new Vector3(index.x, 0.25f, index.y);
    }
    /// <summary>
    /// With the border on, the owner's pieces move within rows 0 to 3 and the other side's within
    /// rows 4 to 7; with it off, both use rows 0 to 7.
    /// </summary>
    private Limit SetLimit()
    {
        if (isBorderActive)
        {
            if(!isMyPiece)
            {
                return new Limit(7, 4);
            }
            else
            {
                return new Limit(3, 0);
            }

        }
        else
        {
            return new Limit(7, 0);
        }
    }

    /// <summary>
    /// Row range from temae (smallest row) to oku (largest row), with columns fixed at 0 to 7. It
    /// is a class, so the == checks against it compare instances.
    /// </summary>
    private class Limit
    {
        public int oku;
        public int temae;
        public int left;
        public int right;

        public Limit(int oku, int temae)
        {
            this.oku = oku;
            this.temae = temae;
            this.left = 0;
            this.right = 7;
        }
    }

}
