/*
 * Moves a piece around an 8×8 board and works out which cells it can move to and attack from its
 * current square. Start loads the character data for `id` through PieceInfoReader, allocates both
 * 8×8 tables and snaps the piece onto `nowSquare`. A click in Update, or a call to MoveToObj,
 * clears and refills both tables from the current cell. It accepts the target only if that cell is
 * true in `moveTable`, then refills the tables from the new cell and tweens the piece there. Cells
 * the fill doesn't touch keep their old values, so every check_Table call must follow reset_Table.
 * OnDrawGizmos draws whichever table `debugMode` selects.
 */
using DG.Tweening;
using UnityEngine;

public class Piece : MonoBehaviour
{
    /// <summary>
    /// Key passed to getCharacterData in Start; it must match an ID in row 0 of the character CSV.
    /// </summary>
    [SerializeField]
    int         id  =   1;
    [SerializeField]
    private     GameData.CharacterData     characterData;

    /// <summary>
    /// Set in Start by tag lookup and used only by Update to turn clicked objects into board
    /// indices.
    /// </summary>
    Stage       stage;
    /// <summary>
    /// The cell object the piece stands on. It is set in the inspector, Start snaps the piece onto
    /// it, and it changes only when a move is accepted.
    /// </summary>
    [SerializeField]
    GameObject  nowSquare;

    //  移動可能マス全探索用テーブル
    [SerializeField]
    bool[][]    moveTable       =   new bool[8][];

    //  （現状）攻撃範囲の描画用テーブル
    [SerializeField]
    bool[][]    attackTable     =   new bool[8][];

    //--<デバック>--
    [SerializeField]
    DebugMode   debugMode;

    //--<定数>--
    /// <summary>
    /// デバック用の列挙型
    /// </summary>
    enum DebugMode
    {
        off                 =   0,
        viewMoveTable       =   1,
        viewAttackTable     =   2,
    }
    /// <summary>
    /// 駒移動用
    /// </summary>
    /// <param name="stageCell"> 移動先 </param>
    /// <param name="moveTime">移動時間</param>
    private void move( GameObject stageCell, float moveTime )
    {
        // Only x and z of the cell are used; the piece is always placed at height 1 above it.
        Vector3     _pos =  stageCell.transform.position;
        Debug.Log( string.Format( "{0} に移動します。", _pos ));
        //盤面アニメーション
        transform.DOMove(
            new Vector3( _pos.x, 1f, _pos.z ),
            moveTime
        )
        .SetEase(
            Ease.Linear
        );
    }

    // Start is called before the first frame update
    void Start()
    {
        var reader      =   new PieceInfoReader();
        characterData   =   reader.getCharacterData( id );

        // The field initializers create only 8 null rows, so until these loops run the tables
        // can't be indexed; OnDrawGizmos checks for that.
        for (int i = 0; i < moveTable.Length; i++) moveTable[i]      =   new bool[8];     //  初期化's
        for (int i = 0; i < attackTable.Length; i++) attackTable[i]  =   new bool[8];     //  初期化's

        stage       =   GameObject.FindWithTag( "Stage" ).GetComponent<Stage>();
        // A zero-length tween puts the piece on its starting square without visible motion.
        move( nowSquare, 0f );
    }

    /// <summary>
    /// 表の初期化
    /// </summary>
    /// <param name="table"></param>
    private    void    reset_Table( bool[][] table )
    {
        // Expects all 8 rows to be allocated, so it works only after Start.
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                table[i][j]     =   false;
            }
        }
    }
    //  --<each BIT Logic>--
    //以下8bit論理に関する記述
    //--<each standard>--
    /// <summary>
    /// 現在地を起点とし、前方ｎ個を可能性のあるため true とする。
    /// </summary>
    /// <param name="nowIndex"></param>
    private    void    check_forward(   Vector2 nowIndex, bool[][] table, int length )
    {
        // Marks up to `length` cells toward larger y and stops at the board edge; a length of 0
        // marks nothing. Example: y=5, length 3 marks y=6 and 7, then stops because 8 is off the
        // board.
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.y + i >= 8 )
            {
                return;
            }
            table[(int)nowIndex.x][(int)nowIndex.y + i]     =   true;
        }
    }
    /// <summary>
    /// Same as check_forward, but toward smaller y, stopping below 0.
    /// </summary>
    private    void    check_backward(  Vector2 nowIndex, bool[][] table, int length )
    {
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.y - i < 0 )
            {
                return;
            }
            table[(int)nowIndex.x][(int)nowIndex.y - i]     =   true;
        }
    }
    /// <summary>
    /// Two independent rays toward smaller and larger x; `break` ends only the current direction's
    /// loop, so hitting one edge doesn't stop the other side.
    /// </summary>
    private    void    check_side(     Vector2 nowIndex, bool[][] table, int length )
    {
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x - i < 0 )
            {
                break;
            }
            table[(int)nowIndex.x - i][(int)nowIndex.y]     =   true;
        }
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x + i >= 8 )
            {
                break;
            }
            table[(int)nowIndex.x + i][(int)nowIndex.y]     =   true;
        }
    }
    //--<each diag>--
    /// <summary>
    /// 現在地を起点とし、斜め左ｎ個をｔｒｕｅとする。
    /// </summary>
    /// <param name="nowIndex"></param>
    private    void    check_diagoFront(   Vector2 nowIndex, bool[][] table, int length )
    {
        // Marks both forward diagonals, (x−i, y+i) and (x+i, y+i). Example: from (0,6) with length
        // 2, the left ray stops at once and the right ray marks (1,7), then stops at y=8.
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x - i < 0 || (int)nowIndex.y + i >= 8 ) 
            {
                break;
            }
            table[(int)nowIndex.x - i][(int)nowIndex.y + i]     =   true;
        }
        for ( int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x + i >= 8 || (int)nowIndex.y + i >= 8 ) 
            {
                break;
            }
            table[(int)nowIndex.x + i][(int)nowIndex.y + i]     =   true;
        }
    }
    /// <summary>
    /// Mirror of check_diagoFront toward smaller y: (x−i, y−i) and (x+i, y−i).
    /// </summary>
    private    void    check_diagoBack(    Vector2 nowIndex, bool[][] table, int length )
    {
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x - i < 0 || (int)nowIndex.y - i < 0 ) 
            {
                break;
            }
            table[(int)nowIndex.x - i][(int)nowIndex.y - i]     =   true;
        }
        for (int i = 1; i < length + 1; i++)
        {
            if ( (int)nowIndex.x + i >= 8 || (int)nowIndex.y - i < 0 ) 
            {
                break;
            }
            table[(int)nowIndex.x + i][(int)nowIndex.y - i]     =   true;
        }
    }
    //--<each Aim on Figure>--
    /// <summary>
    /// 格子線に対して、現在地からｎ個離れたところの正方形の頂点に値する部分を true する。
    /// </summary>
    /// <param name="nowIndex"></param>
    private    void    check_amount(   Vector2 nowIndex, bool[][] table, int amount, bool isFilled)
    {
        // Scans the whole board by Manhattan distance. Example: from (3,3) with amount 2, isFilled
        // marks the 13-cell diamond including (3,3) itself; otherwise it marks only the 8-cell
        // ring at distance exactly 2.
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                int     dis_x   =   Mathf.Abs((int)nowIndex.x - i );
                int     dis_y   =   Mathf.Abs((int)nowIndex.y - j );
                if( isFilled )
                {
                    if ( dis_x + dis_y <= amount )
                    {
                        table[i][j]     =   true;
                    }
                }
                else
                {
                    if ( dis_x + dis_y == amount )
                    {
                        table[i][j]     =   true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 現在地を通る２辺の扱いを決める。
    /// </summary>
    /// <param name="ifTrue"></param>
    private    void    check_isStraight(    Vector2 nowIndex ,bool[][] table, bool isStraight )
    {
        // Overwrites every cell in the piece's row and column, including its own cell. Because it
        // runs after check_amount, false removes those straight lines from the diamond and true
        // adds the full row and column.
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (i == (int)nowIndex.x || j == (int)nowIndex.y)
                {
                    table[i][j]     =   isStraight;
                }
            }
        }
    }
    //--<check Table>--
    private    void    check_Table( Vector2 nowIndex, bool[][] table, GameData.AreaData areaData )
    {
        // Non-unique areas are the sum of five clipped rays; unique areas use the distance
        // pattern, then the row and column override.
        if ( !areaData.isUnique )
        {
            check_forward( nowIndex, table, areaData.forward );
            check_backward( nowIndex, table, areaData.backward );
            check_side( nowIndex, table, areaData.side );
            check_diagoFront( nowIndex, table, areaData.diagoFront );
            check_diagoBack( nowIndex, table, areaData.diagoBack );
        }
        else
        {
            check_amount( nowIndex, table, areaData.amount, areaData.isFilled );
            check_isStraight( nowIndex, table, areaData.isStraight );
        }
    }

    // Update is called once per frame
    void Update()
    {
        //  クリックした瞬間でなければ棄却
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray     =   Camera.main.ScreenPointToRay( Input.mousePosition );
            RaycastHit hit  =   new RaycastHit();
            if ( Physics.Raycast( ray, out hit ))
            {
                // Compares objects, so clicking the current square does nothing.
                if (nowSquare != hit.collider.gameObject)   //  クリックしたスクエアが現在地でなければ
                {
                    Vector2     nowIndex    =   stage.getIndex( nowSquare );
                    Vector2     sltIndex    =   stage.getIndex( hit.collider.gameObject );

                    //  移動範囲に対する表か攻撃範囲に対する表か（今は移動表のみを運用中）
                    reset_Table( moveTable );
                    // Both tables are rebuilt from the current cell before the test, but only
                    // `moveTable` decides the move.
                    check_Table( nowIndex, moveTable, characterData.moveArea );
                    reset_Table( attackTable );
                    check_Table( nowIndex, attackTable, characterData.attackArea );

                    // Indexes as [x][y], so the selected index must lie in 0–7 on both axes.
                    if ( moveTable[(int)sltIndex.x][(int)sltIndex.y] )  //  可動域なら
                    {
                        //  現在地を更新
                        nowSquare   =   hit.collider.gameObject;
                        //  移動範囲に対する表か攻撃範囲に対する表か（今は移動表のみを運用中）
                        nowIndex    =   sltIndex;
                        // Refilled from the new cell so the gizmo view matches where the piece now
                        // stands.
                        reset_Table( moveTable );
                        check_Table( nowIndex, moveTable, characterData.moveArea );
                        reset_Table( attackTable );
                        check_Table( nowIndex, attackTable, characterData.attackArea );
                        
                        // The position updates at once; the visible one-second linear tween
                        // follows.
                        move( nowSquare, 1f );
                    }
                }
            }
        }
    }
    /// <summary>
    /// ゲームモードに表示させる移動テーブル.
    /// </summary>
    private void OnDrawGizmos()
    {
        // Nothing is drawn unless a debug view is selected in the inspector.
        if ( debugMode == DebugMode.off ) return;

        //  デバック用
        bool[][]    _displayTable   =   debugMode == DebugMode.viewAttackTable ? attackTable: moveTable;
        // Rows are null before Start, for example when gizmos are drawn in edit mode.
        if ( _displayTable[0] == null ) return;
        // Half-transparent red for the attack view, green for the move view; false cells are drawn
        // blue.
        Color       _color          =   debugMode == DebugMode.viewAttackTable ? new Color(1.0f, 0.0f, 0.0f, 0.5f) : new Color(0.0f, 1.0f, 0.0f, 0.5f);

        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Gizmos.color = _displayTable[i][j] ? _color : new Color(0.0f, 0.0f, 1.0f, 0.5f);
                // Draws cell (i,j) at world (i,0,j), the same mapping GetIndexByTransform assumes.
                Gizmos.DrawCube( new Vector3( i, 0, j ), new Vector3( 1, 1, 1 ));
            }
        }
    }

    //--<GameManagerに依存するメソッド>--
    public  void    MoveToObj( GameObject toSquare )
    {
        // Unlike Update, indices come from world positions rather than from Stage.
        Vector2Int  nowIndex    =   GetIndexByTransform(nowSquare);
        Vector2Int  sltIndex    =   GetIndexByTransform(toSquare);

        //  同じマスなら処理しない。
        if( nowIndex == sltIndex ) return;

        //  移動範囲に対する表か攻撃範囲に対する表か（今は移動表のみを運用中）
        reset_Table( moveTable );
        // The Vector2Int index converts implicitly to the Vector2 that check_Table takes.
        check_Table( nowIndex, moveTable, characterData.moveArea );
        reset_Table( attackTable );
        check_Table( nowIndex, attackTable, characterData.attackArea );

        // The move happens only if the target cell is reachable; otherwise the call changes
        // nothing except the refilled tables.
        if ( moveTable[sltIndex.x][sltIndex.y] )  //  可動域なら
        {
            nowSquare   =   toSquare;
            nowIndex    =   sltIndex;
            
            reset_Table( moveTable );
            check_Table( nowIndex, moveTable, characterData.moveArea );
            reset_Table( attackTable );
            check_Table( nowIndex, attackTable, characterData.attackArea );
            
            move( nowSquare, 1f );
        }
    }

    /// <summary>
    /// transformを使って盤面のマスをVector2Intにして返す。
    /// </summary>
    /// <param name="cellObj"></param>
    /// <returns></returns>
    public Vector2Int GetIndexByTransform(GameObject cellObj)
    {
        //座標取得
        var pos = cellObj.transform.position;
        // Casting truncates toward zero, so (2.7, 0, 3.2) gives (2,3); cells must sit on integer x
        // and z for this to match the tables.
        return new Vector2Int((int)pos.x, (int)pos.z);
    }
}
