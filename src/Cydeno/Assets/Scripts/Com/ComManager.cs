/*
 * Runs the computer opponent's side of a battle. Phase-change events that arrive outside the
 * player's turn start an asynchronous routine. In the summon phase it moves each enemy piece,
 * summons up to 20 cards and then fires eventOnSummonPhaseEnd. In the attack phase each attackable
 * enemy piece strikes MyFountain or a ranked player piece, then eventOnAttackPhaseEnd fires.
 * Boards are 8x8 tables indexed [x][y], and the searches only consider rows 4–7. Two flags,
 * changed by BattleObserver events, pause each step while an effect selection is open and stop the
 * loops at game over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class ComManager : MonoBehaviour
{
    /// <summary>
    /// Both managers are read from the GameManagers object in Start, so every other method needs
    /// Start to have run first.
    /// </summary>
    private PhaseManager PhaseMng;
    private StageManager StageMng;

    /// <summary>
    /// Scene objects resolved by name in Start: comFoun and comDoor are this side's fountain and
    /// door, and myFoun is the fountain the offensive search and attacks aim at.
    /// </summary>
    private Fountain comFoun;
    private Door comDoor;
    private Fountain myFoun;

    /// <summary>
    /// Set only by the OnGameOver event; the move, summon and attack loops check it before each
    /// piece or card and stop early.
    /// </summary>
    private bool isGameOver;
    [SerializeField] private UnityEvent eventOnSummonPhaseEnd;
    [SerializeField] private UnityEvent eventOnAttackPhaseEnd;
    /// <summary>
    /// Used only by MoveRandom, where each free candidate cell is accepted when a roll in [0,1) is
    /// below this value, so 0.3 gives each cell about a 30% chance in scan order.
    /// </summary>
    [Header("ランダムに行動する場合の閾値"), Range(0, 1), SerializeField] private float threshold = 0.3f;

    [Header("攻撃パターン\nMin -> hpが最小の駒を狙う\nMax -> hpが最大の駒を狙う\nRandom -> hpに関係なくランダムで駒を狙う")]
    [SerializeField] private AttackType attackType;


    void Start()
    {
        // GameObject.Find returns null when no object has the name, so the scene must contain
        // GameManagers, ComFountain, ComDoor and MyFountain or the GetComponent calls throw.
        GameObject GameManagers = GameObject.Find("GameManagers");
        PhaseMng = GameManagers.GetComponent<PhaseManager>();
        StageMng = GameManagers.GetComponent<StageManager>();

        comFoun = GameObject.Find("ComFountain").GetComponent<Fountain>();
        comDoor = GameObject.Find("ComDoor").GetComponent<Door>();
        myFoun = GameObject.Find("MyFountain").GetComponent<Fountain>();

        // イベント登録
        BattleObserver.OnPhaseChanged.Subscribe(phase => OnPhaseChange(phase));
        // Subscriptions are made once here; the two effect events toggle isWaitingSelect, which
        // WaitWhileSelect polls between actions.
        BattleObserver.OnEffectSelect.Subscribe(_ => OnEffectSelect());
        BattleObserver.OnEffectSelected.Subscribe(_ => OnEffectSelected());
        BattleObserver.OnGameOver.Subscribe(_ => OnGameOver());

        isGameOver = false;
        // Overrides the field's initializer of true, so the first action after Start does not wait
        // for a selection.
        isWaitingSelect = false;
    }


    ///////////////////////////////////////////////////////
    // ターン開始の処理
    ///////////////////////////////////////////////////////
    public void OnPhaseChange(TurnPhase phase)
    {
        // 自分のターンなら何もしない
        if (PhaseManager.isMyTurn is true) return;

        // The phase routines are started without being awaited, so this handler returns at once
        // while the moves, summons and attacks play out over the following seconds.
        if (phase == TurnPhase.summon)
        {
            OnSummonPhase();
        }
        else if (phase == TurnPhase.attack)
        {
            OnAttackPhase();
        }
    }


    ///////////////////////////////////////////////////////
    // 召喚フェイズ
    ///////////////////////////////////////////////////////
    private async Task OnSummonPhase()
    {
        // Pieces move before any summon, so newly summoned cards do not move in the same phase.
        await OnMovePiece();

        // Summoning repeats until OnSummon reports false (game over, no affordable card or no
        // cell), with 20 as a hard cap on attempts.
        for (int i = 0; i < 20; i++)
        {
            if (await OnSummon() == false) break;
        }

        await WaitWhileSelect();
        // The summon-end event fires only after the coroutine's one-second wait.
        await StartCoroutine(EndSumCoroutine());
    }

    //////////////////////////////////////////
    //　駒の移動
    //////////////////////////////////////////
    private async Task OnMovePiece()
    {
        // The live list is enumerated here, unlike OnAttackPhase, which works on a copy.
        List<PieceWrapper> enList = StageMng.enPieceList;
        foreach (var piece in enList)
        {
            if (isGameOver) return;
            if (!piece.data.isMovable) continue;

            await WaitWhileSelect();
            bool[][] nowMoveTable = piece.GetMoveTable();
            // JudgeBehavior picks the search. A true result means the defensive search around
            // comFoun. Otherwise the offensive search toward myFoun or player pieces runs.
            Vector2Int nextPos = JudgeBehavior(piece.data.HP, piece.data.power) ? JudgeMoveDefensive(nowMoveTable, piece) : await JudgeMoveOffensive(nowMoveTable, piece);

            // (-2,-2) means the piece needs no move: it already guards comFoun or can already hit
            // myFoun from where it stands.
            if (nextPos == new Vector2Int(-2, -2)) continue; //すでに泉を守っている

            // (-1,-1) means the search found no path within its depth, so the piece tries a random
            // free cell instead. A second (-1,-1) leaves it in place.
            if (nextPos == new Vector2Int(-1, -1)) nextPos = MoveRandom(nowMoveTable, piece);
            if (nextPos == new Vector2Int(-1, -1)) continue;

            piece.OnMove(nextPos);
            // 1800 ms per moved piece leaves time for the move to play before the next piece
            // decides.
            await Task.Delay(1500 + 300);
        }
    }
    ///////////////////////////////////////////////////////
    // 攻撃的に移動先を探索
    ///////////////////////////////////////////////////////
    private async Task<Vector2Int> JudgeMoveOffensive(bool[][] nowMoveTable, PieceWrapper atkPiece)
    {
        // If myFoun is already in attack range, the piece stays put and the attack phase hits the
        // fountain.
        if (atkPiece.GetAttackTable()[myFoun.data.cellPos.x][myFoun.data.cellPos.y])
        {
            pieceActionWithName(atkPiece, "移動先探索 / 攻撃的_泉：移動せずに攻撃できます");
            return new Vector2Int(-2, -2);
        }

        // destinations is filled by the recursive searches with the deepest step first, so it must
        // start empty for its last entry to be this turn's first step.
        atkPiece.destinations.Clear();
        bool isDiscovered = false;
        for (int mode = 0; mode < 2; mode++)
        {
            //泉からするバージョン
            if (mode == 0)
            {
                // Mode 0 looks up to m_depth moves ahead for a cell that can attack myFoun. Mode 1
                // runs only when that fails and looks up to a_depth moves ahead for any player
                // piece, tried in GetPlayerPieceList(false) order.
                isDiscovered = SearchOffensive(nowMoveTable, atkPiece, m_depth);
            }
            //駒からするバージョン
            else
            {
                var targetPieces = GetPlayerPieceList(false);
                isDiscovered = SearchOffensive(atkPiece, atkPiece.data.cellPos, targetPieces, a_depth);
            }

            if (isDiscovered) break;
            await Task.Delay(1);
        }

        pieceActionWithName(atkPiece, $"移動先探索終了 / 攻撃的：{isDiscovered}");
        // The last entry is always a first-step cell. Example: moving to A and then B reaches the
        // fountain. The inner call adds (B, fountain) and the outer call then adds (A, (-1,-1)),
        // so A is returned. If several branches succeed, the last one in scan order wins.
        return isDiscovered ? atkPiece.destinations[atkPiece.destinations.Count - 1].Item1 : new Vector2Int(-1, -1);
    }


    // 移動+攻撃の可能性があるマスを探索
    private bool SearchOffensive(bool[][] assMoveTable, PieceWrapper atkPiece, int depth)
    {
        // Depth counts remaining moves, so an m_depth of 0 makes this search fail at once.
        if (depth == 0) return false;

        // With m_depth 3, the top call logs step 1 and the deepest logs step 3.
        pieceActionWithName(atkPiece, $"移動先探索 / 攻撃的_泉：{m_depth - depth + 1}手先");

        bool[][] assAtkTable = new bool[8][] {
            new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8]
        };

        bool isDiscovered = false;
        Vector2Int assPos;

        //手前から探索
        for (int y = 7; y > 3; y--)
        {
            // Each level scans up to 32 cells (rows 7 down to 4), so a depth of 3 can check up to
            // 32×32×32 = 32,768 hypothetical positions.
            for (int x = 0; x < 8; x++)
            {
                if (!assMoveTable[x][y]) continue;

                assPos = new Vector2Int(x, y);

                //指定地点に移動したと仮定した時の攻撃テーブル
                assAtkTable = atkPiece.AssumeAttackTable(assPos);

                //移動により指定地点から攻撃し自駒にあてる可能性があるか調べる
                if (assAtkTable[myFoun.data.cellPos.x][myFoun.data.cellPos.y])
                {
                    pieceActionWithName(atkPiece, $"移動先探索 / 攻撃的_泉：{m_depth - depth + 1}回移動して攻撃できる手を発見しました。");
                    // A direct hit ends the whole search at once. The target slot holds the
                    // fountain cell, while the steps on the way hold (-1,-1).
                    atkPiece.destinations.Add((assPos, myFoun.data.cellPos));
                    return true;
                }
                //再帰関数
                bool isFound = SearchOffensive(atkPiece.AssumeMoveTable(assPos), atkPiece, depth - 1);
                //trueが返ってきたらこれまでの手順を保存しておく
                if (isFound) atkPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                // A success found deeper does not stop this level's scan, so later cells can still
                // append further paths.
                isDiscovered |= isFound;
            }
        }

        return isDiscovered;
    }


    // 指定座標の駒から見て移動+攻撃の可能性があるマスを探索
    private bool SearchOffensive(PieceWrapper atkPiece, Vector2Int startPos, List<(PieceWrapper piece, int value)> targetPieces, int depth)
    {
        // With no player pieces to aim at there is nothing to find, so the search fails without
        // scanning.
        if (depth == 0) return false;
        if (targetPieces.Count == 0) return false;

        pieceActionWithName(atkPiece, $"移動先探索 / 攻撃的_駒：{a_depth - depth + 1}手先を探索中...");

        // Moves are planned from startPos, whether or not the piece stands there: at the top level
        // this is its real cell, and in deeper calls the hypothetical cell.
        bool[][] assMoveTable = atkPiece.AssumeMoveTable(startPos);
        bool[][] assAtkTable = new bool[8][] {
            new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8],new bool[8]
        };

        bool isDiscovered = false;
        Vector2Int assPos;

        //手前から探索
        for (int y = 7; y > 3; y--)
        {
            for (int x = 0; x < 8; x++)
            {
                if (!assMoveTable[x][y]) continue;

                assPos = new Vector2Int(x, y);

                //指定地点に移動したと仮定した時の攻撃テーブル
                assAtkTable = atkPiece.AssumeAttackTable(assPos);

                //移動により指定地点から攻撃し相手にあてる可能性があるか調べる
                for (int i = 0; i < targetPieces.Count; i++)
                {
                    // targetPieces is ranked highest value first, so when one cell can reach
                    // several pieces the highest-ranked piece is recorded.
                    if (assAtkTable[targetPieces[i].piece.data.cellPos.x][targetPieces[i].piece.data.cellPos.y])
                    {
                        pieceActionWithName(atkPiece, $"移動先探索 / 攻撃的_駒：{a_depth - depth + 1}回移動して攻撃できる手を発見しました。");
                        atkPiece.destinations.Add((assPos, targetPieces[i].piece.data.cellPos));
                        return true;
                    }
                }
                //再帰関数
                bool isFound = SearchOffensive(atkPiece, assPos, targetPieces, depth - 1);
                //trueが返ってきたらこれまでの手順を保存しておく
                if (isFound) atkPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                isDiscovered |= isFound;
            }
        }

        return isDiscovered;
    }


    ///////////////////////////////////////////////////////
    // 防御的に移動先を探索
    ///////////////////////////////////////////////////////
    private Vector2Int JudgeMoveDefensive(bool[][] nowMoveTable, PieceWrapper defPiece)
    {
        // The defensive goals are the front, right and left cells that GetProtectingCells returns
        // around comFoun.
        ProtectingCells targetCells = StageMng.GetProtectingCells(comFoun.data.cellPos, comFoun.data.isMyFoun);
        List<Vector2Int> allCells = targetCells.GetAllCells();

        //すでに泉を守護していれば false を返す
        if (targetCells.frontHardness != 0)
        {
            //いま守護しているか確認
            foreach (var cell in allCells)
            {
                // This check runs only when frontHardness is nonzero. When it is zero, a piece
                // already on a protecting cell still searches for a new one.
                if (defPiece.data.cellPos == cell)
                {
                    pieceActionWithName(defPiece, "移動先探索 / 守備的：すでに泉を守っています");
                    return new Vector2Int(-2, -2);
                }
            }
        }

        defPiece.destinations.Clear();

        // The defensive search uses m_depth as its move limit, while its log lines count steps
        // against a_depth.
        bool isDiscovered = SearchDefensive(defPiece, defPiece.data.cellPos, targetCells, m_depth);

        pieceActionWithName(defPiece, $"移動先探索終了 / 守備的：{isDiscovered}");
        return !isDiscovered ? new Vector2Int(-1, -1) : defPiece.destinations[defPiece.destinations.Count - 1].Item1;
    }

    // 泉を守護可能な座標 targetCells に移動出来る可能性があるマスを探索
    private bool SearchDefensive(PieceWrapper defPiece, Vector2Int startPos, ProtectingCells protectingCells, int depth)
    {
        if (depth == 0) return false;

        pieceActionWithName(defPiece, $"移動先探索 / 守備的：{a_depth - depth + 1}手先を探索中...");

        // Reaching any front, right or left protecting cell counts as success, checked in that
        // order. Cell occupancy is not tested here.
        bool[][] assMoveTable = defPiece.AssumeMoveTable(startPos);
        Vector2Int assPos;
        bool isDiscovered = false;

        //手前から探索
        for (int y = 7; y > 3; y--)
        {
            for (int x = 0; x < 8; x++)
            {
                if (!assMoveTable[x][y]) continue;

                assPos = new Vector2Int(x, y);

                //目標地点に近くなる可能性がある
                foreach (Vector2Int pos in protectingCells.frontCells)
                {
                    if (assPos == pos)
                    {
                        pieceActionWithName(defPiece, $"移動先探索 / 守備的_駒：{a_depth - depth + 1}回移動して守れる手を発見しました。");
                        // Every step of a defensive path stores (-1,-1) as its target, because
                        // only the position matters for guarding.
                        defPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                        return true;
                    }
                }

                foreach (Vector2Int pos in protectingCells.rightCells)
                {
                    if (assPos == pos)
                    {
                        pieceActionWithName(defPiece, $"移動先探索 / 守備的_駒：{a_depth - depth + 1}回移動して守れる手を発見しました。");
                        defPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                        return true;
                    }
                }

                foreach (Vector2Int pos in protectingCells.leftCells)
                {
                    if (assPos == pos)
                    {
                        pieceActionWithName(defPiece, $"移動先探索 / 守備的_駒：{a_depth - depth + 1}回移動して守れる手を発見しました。");
                        defPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                        return true;
                    }
                }

                //再帰関数
                bool isFound = SearchDefensive(defPiece, assPos, protectingCells, depth - 1);
                //trueが返ってきたらこれまでの手順を保存しておく
                if (isFound) defPiece.destinations.Add((assPos, new Vector2Int(-1, -1)));
                isDiscovered |= isFound;
            }
        }

        return isDiscovered;
    }



    // 残りのマスに勝手に移動する
    private Vector2Int MoveRandom(bool[][] nowMoveTable, PieceWrapper piece)
    {
        // Stays (-1,-1) when no cell is picked, which OnMovePiece treats as "do not move".
        Vector2Int nextPos = new Vector2Int(-1, -1);

        for (int y = 7; y > 3; y--)
        {
            for (int x = 0; x < 8; x++)
            {
                if (!nowMoveTable[x][y]) continue;
                // Cells are drawn in scan order (rows 7 to 4, columns 0 to 7), so earlier cells
                // are picked more often than later ones.
                if (UnityEngine.Random.Range(0, 1f) >= threshold) continue;
                if (StageMng.GetObjectInCell(new Vector2Int(x, y)) != null) continue;
                return new Vector2Int(x, y);
            }
        }

        // Reached only when no cell was returned above, so the log reports that the piece stayed.
        string nextPosText = nextPos == new Vector2Int(-1, -1) ? "動きませんでした。" : nextPos.ToString();
        pieceActionWithName(piece, $"駒をランダムに動かします。-> {nextPosText}");
        return nextPos;
    }

    //////////////////////////////////////////
    //　召喚
    //////////////////////////////////////////
    private async Task<bool> OnSummon()
    {
        // A false result also ends the summon loop in OnSummonPhase.
        if (isGameOver) return false;

        await WaitWhileSelect();
        // The card choice turns defensive (highest hp) once comFoun's HP falls below 50, and
        // otherwise picks the highest power.
        HandCardData selectedCard = SelectHandCard(comFoun.data.HP < 50);
        // charaID -1 is the placeholder SelectHandCard returns when no card in hand has cost
        // within comFoun's energy.
        if (selectedCard.charaID == -1)
        {
            Debug.Log("COM召喚不能：コストが足りません");
            return false;
        }

        bool isOnlyForward = JudgeOnlyForward(selectedCard);

        // The cell's stance is judged from the card's own hp and power, separately from the stance
        // that chose the card.
        Vector2Int summonCellPos = SelectSummonCell(JudgeBehavior(selectedCard.characterData.hp, selectedCard.characterData.power), isOnlyForward);
        if (summonCellPos == new Vector2Int(-1, -1)) return false;

        Debug.Log("COMの手札から " + selectedCard.characterData.name + " を召喚します");
        // The summon itself is carried out by whatever handles this BattleObserver event; this
        // method only picks the card and cell.
        BattleObserver.Invoke_OnSummon(selectedCard, summonCellPos);
        await Task.Delay(1500 + 300);
        return true;
    }

    private HandCardData SelectHandCard(bool isDefensive)
    {
        // A placeholder with charaID -1 stays selected if every card costs more than the current
        // energy.
        HandCardData selectedCard = new HandCardData();
        selectedCard.charaID = -1;
        foreach (HandCardData card in comDoor.handList)
        {
            if (card.characterData.cost > comFoun.data.energy) continue;

            if (isDefensive)
            {
                // The comparison is strictly greater, so on equal hp (or power below) the earlier
                // card in handList is kept.
                selectedCard = card.characterData.hp > selectedCard.characterData.hp ? card : selectedCard;
            }
            else
            {
                selectedCard = card.characterData.power > selectedCard.characterData.power ? card : selectedCard;
            }
        }

        return selectedCard;
    }

    private Vector2Int SelectSummonCell(bool isDefensive, bool isOnlyForward)
    {
        if (isDefensive)
        {
            // A defensive summon goes next to comFoun: to a front cell while frontHardness is 0,
            // and otherwise to any protecting cell.
            ProtectingCells targetCells = StageMng.GetProtectingCells(comFoun.data.cellPos, comFoun.data.isMyFoun);
            if (targetCells.frontHardness == 0)
            {
                for (int i = 0; i < targetCells.frontCells.Count; i++)
                {
                    // Picks are random with repetition, so Count attempts may try the same cell
                    // twice and can return nothing even when a free cell exists.
                    Vector2Int tmpCellPos = targetCells.frontCells[UnityEngine.Random.Range(0, targetCells.frontCells.Count)];
                    if (StageMng.GetObjectInCell(tmpCellPos) == null)
                    {
                        return tmpCellPos;
                    }
                }
            }
            else
            {
                List<Vector2Int> emptyCells = targetCells.GetAllCells();
                for (int i = 0; i < emptyCells.Count; i++)
                {
                    Vector2Int tmpCellPos = emptyCells[UnityEngine.Random.Range(0, emptyCells.Count)];
                    if (StageMng.GetObjectInCell(tmpCellPos) == null)
                    {
                        return tmpCellPos;
                    }
                }
            }
        }
        else
        {
            // An offensive summon scores all 32 cells of rows 4–7 by the total hardness of their
            // own protecting cells and takes the best free one.
            List<(int, Vector2Int)> targetCellData = new List<(int, Vector2Int)>();
            for (int y = 4; y <= 7; y++)
            {
                for (int x = 0; x <= 7; x++)
                {
                    var tmpCellPos = new Vector2Int(x, y);
                    targetCellData.Add((StageMng.GetProtectingCells(tmpCellPos, false).GetAllHardness(), tmpCellPos));
                }
            }

            // The comparator sorts scores in descending order. List.Sort is not stable, so cells
            // with equal scores have no fixed order.
            targetCellData.Sort(delegate ((int, Vector2Int) a, (int, Vector2Int) b)
            {
                return b.Item1 - a.Item1;
            });

            for (int i = 0; i < targetCellData.Count; i++)
            {
                // A forward-only card is not placed in ComFountain's or ComDoor's column at a
                // larger y.
                if (isOnlyForward && JudgeBehindFounOrDoor(targetCellData[i].Item2)) continue;

                if (StageMng.GetObjectInCell(targetCellData[i].Item2) == null)
                {
                    return targetCellData[i].Item2;
                }
            }
        }

        return new Vector2Int(-1, -1);
    }

    /// <summary>
    /// True only for a card whose move area is not unique, whose side, diagonal-front,
    /// diagonal-back and backward values sum to 0, and whose forward value is nonzero. Example:
    /// forward 2 with the rest 0 gives true, while forward 0 gives false.
    /// </summary>
    private bool JudgeOnlyForward(HandCardData handCard)
    {
        //固有魔法持ちは判定が困難なので考えない
        if (handCard.characterData.moveArea.isUnique is true)
        {
            return false;
        }
        else
        {
            //前方以外の移動範囲の値の合計を調べる
            var allValue = 0
                            + handCard.characterData.moveArea.side
                            + handCard.characterData.moveArea.diagoFront
                            + handCard.characterData.moveArea.diagoBack
                            + handCard.characterData.moveArea.backward;

            //すべて0
            if (allValue == 0)
            {
                return handCard.characterData.moveArea.forward != 0 ? true : false;
            }
        }

        return false;
    }

    private bool JudgeBehindFounOrDoor(Vector2Int target)
    {
        // Only the same column counts here: a cell one column over is never treated as behind.
        if (target.x == comFoun.data.cellPos.x && target.y > comFoun.data.cellPos.y)
        {
            return true;
        }

        if (target.x == comDoor.cellPos.x && target.y > comDoor.cellPos.y)
        {
            return true;
        }

        return false;
    }


    ///////////////////////////////////////////////////////
    // 攻撃フェイズ
    ///////////////////////////////////////////////////////
    private async Task OnAttackPhase()
    {
        // The foreach runs over a copy, so changes to StageMng.enPieceList during the awaited
        // delays do not break the enumeration.
        List<PieceWrapper> enList = new List<PieceWrapper>(StageMng.enPieceList);
        foreach (var atkPiece in enList)
        {
            if (isGameOver) return;

            //攻撃出来るものなら
            if (atkPiece.data.isAttackable)
            {
                await WaitWhileSelect();
                //目標地点の決定
                await Task.Delay(1);
                bool[][] nowTable = atkPiece.GetAttackTable();
                Vector2Int targetPos = new Vector2Int(-1, -1);

                //自プレイヤの泉を狙う
                if (nowTable[myFoun.data.cellPos.x][myFoun.data.cellPos.y])
                {
                    targetPos = myFoun.data.cellPos;
                    if (targetPos == new Vector2Int(-1, -1)) continue;
                    pieceActionWithName(atkPiece, "com attacking fountain");
                }
                //攻撃相手の決定
                else
                {
                    // JudgeAttack returns (-1,-1) when no player piece is in range, and the piece
                    // then skips its attack.
                    targetPos = JudgeAttack(nowTable, atkPiece);
                    if (targetPos == new Vector2Int(-1, -1)) continue;
                    pieceActionWithName(atkPiece, "com attacking piece");
                }

                //3. 決定した攻撃を実行する
                atkPiece.OnAttack(targetPos);
                // 1800 ms per attack leaves time for it to play before the next piece acts.
                await Task.Delay(1500 + 300);
            }
        }

        await WaitWhileSelect();
        // The attack-end event fires half a second after the last attack and the selection wait.
        await StartCoroutine(EndAtkCoroutine());
    }

    //攻撃アルゴリズムここから動かします。
    private Vector2Int JudgeAttack(bool[][] nowAtkTable, PieceWrapper atkPiece)
    {
        // tmpPos is used as a cursor over rows 0–3 only, so targets on rows 4–7 are never
        // collected.
        Vector2Int tmpPos = new Vector2Int(-1, -1);
        List<PieceWrapper> targetPiece = new List<PieceWrapper>();

        //攻められる可能性のある自駒を探す
        tmpPos.y = 0;
        while (tmpPos.y < 4) // y座標のwhileループ
        {
            tmpPos.x = 0;
            while (tmpPos.x < 8) // x座標のwhileループ
            {
                if (nowAtkTable[tmpPos.x][tmpPos.y])
                {
                    //nullないか判定
                    if (StageMng.GetObjectInCell(tmpPos) == null) { }
                    //駒を攻撃対象の候補に加える
                    else
                    {
                        // Cell contents without a PieceWrapper component are ignored rather than
                        // added as targets.
                        var tmp = StageMng.GetObjectInCell(tmpPos).GetComponent<PieceWrapper>();
                        if (tmp != null) { targetPiece.Add(tmp); };
                    }
                }
                tmpPos.x++;
            }
            tmpPos.y++;
        }

        //攻撃対象がいるか
        if (targetPiece.Count == 0) { return new Vector2Int(-1, -1); }
        else if (targetPiece.Count == 1)
        {
            pieceActionWithName(atkPiece, "攻撃先探索：攻撃対象の駒を検出");
            return targetPiece[0].data.cellPos;
        }
        else
        {
            pieceActionWithName(atkPiece, "攻撃先探索：複数の攻撃対象の駒を検出");
            // With two or more targets, the one ranked highest by GetPlayerPieceList is hit. The
            // ranking stance comes from JudgeBehavior applied to the attacker.
            var playerPiecesList = GetPlayerPieceList(JudgeBehavior(atkPiece.data.HP, atkPiece.data.power));

            for (int i = 0; i < playerPiecesList.Count; i++)
            {
                foreach (var piece in targetPiece)
                {
                    if (playerPiecesList[i].piece == piece) return piece.data.cellPos;
                }
            }

            // Reached only when none of the collected targets appears in StageMng.myPieceList.
            return new Vector2Int(-1, -1);
        }
    }

    private bool JudgeBehavior(int pieceHP, int piecePower)
    {
        // Returns true (defensive) whenever comFoun's front protecting cells have hardness 0.
        if (StageMng.GetProtectingCells(comFoun.data.cellPos, comFoun.data.isMyFoun).frontHardness == 0) return true;

        // Integer arithmetic. Example: fountain HP 100, piece HP 10, power 30 gives 20 + (10 − 45)
        // = −15, which is offensive. Fountain HP 110, piece HP 40, power 10 gives 10 + (40 − 15) =
        // 35, which is defensive.
        return (120 - comFoun.data.HP) + (pieceHP - ((piecePower * 3) / 2)) > 0;
    }

    // 自駒の行動順リストを返す
    // value値が大きいほど上位
    private List<(PieceWrapper piece, int value)> GetPlayerPieceList(bool isDefensive)
    {
        // Each of StageMng.myPieceList's pieces is scored and returned, sorted from highest to
        // lowest value.
        List<PieceWrapper> myPiece = StageMng.myPieceList;
        List<(PieceWrapper piece, int value)> result = new List<(PieceWrapper piece, int value)>();
        List<Vector2Int> defCells = StageMng.GetProtectingCells(comFoun.data.cellPos, comFoun.data.isMyFoun).GetAllCells();

        if (isDefensive)
        {
            for (int i = 0; i < myPiece.Count; i++)
            {
                // Defensive scoring weights power double and adds 50 for standing on a cell that
                // guards comFoun. Example: HP 30 and power 10 on such a cell score 30 + 20 + 50 =
                // 100.
                int tmpValue = myPiece[i].data.HP + (myPiece[i].data.power) * 2;
                foreach (var defCell in defCells)
                {
                    if (defCell == myPiece[i].data.cellPos)
                    {
                        tmpValue += 50;
                        break;
                    }
                }
                result.Add((myPiece[i], tmpValue));
            }
        }
        else
        {
            for (int i = 0; i < myPiece.Count; i++)
            {
                int tmpValue = myPiece[i].data.HP + (myPiece[i].data.power);
                foreach (var defCell in defCells)
                {
                    if (defCell == myPiece[i].data.cellPos)
                    {
                        // The bonus of 1000 ranks pieces guarding comFoun above any other piece
                        // whose HP plus power is 1000 or less.
                        tmpValue += 1000;
                        break;
                    }
                }
                result.Add((myPiece[i], tmpValue));
            }
        }

        //ソート
        result.Sort(delegate ((PieceWrapper piece, int value) a, (PieceWrapper piece, int value) b)
        {
            // b minus a sorts the values in descending order, so index 0 is the piece to prefer.
            return b.value - a.value;
        });

        return result;
    }



    // 選択ボタン待機
    private bool isWaitingSelect = true;
    /////////////////////////////////////////////
    //　入力
    /////////////////////////////////////////////
    [Header("[m_depth] 手先まで考慮して移動する")] [SerializeField] int m_depth = 3;
    /// <summary>
    /// Depth is the number of hypothetical moves. It is used by the piece-targeted offensive
    /// search, and m_depth by the fountain and defensive searches. A value of 0 disables those
    /// searches, so pieces only move at random.
    /// </summary>
    [Header("[a_depth] 手先まで考慮して攻撃する")] [SerializeField] int a_depth = 3;
    private void OnEffectSelect() { isWaitingSelect = true; }
    private void OnEffectSelected() { isWaitingSelect = false; }
    private void OnGameOver() { isGameOver = true; }

    /// <summary>
    /// Polls every 50 ms without a time limit, so it keeps waiting as long as the predicate stays
    /// true.
    /// </summary>
    private async Task WaitWhileAsync(Func<bool> predicate)
    {
        while (predicate()) await Task.Delay(50);
    }

    /// <summary>
    /// Waits out any open effect selection, then always adds a further one-second pause before the
    /// next decision.
    /// </summary>
    private async Task WaitWhileSelect()
    {
        if (isWaitingSelect is true)
        {
            await WaitWhileAsync(() => isWaitingSelect);
        }
        await Task.Delay(1000);
    }

    //召喚フェイズ終了処理
    private IEnumerator EndSumCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        eventOnSummonPhaseEnd.Invoke();
    }

    private IEnumerator EndAtkCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        eventOnAttackPhaseEnd.Invoke();
    }

    private void pieceActionWithName(PieceWrapper piece, string message)
    {
        // Each log line has the form "object name _ piece name | message".
        Debug.Log($"{piece.getObjectName()} _ {piece.data.name} | {message}");
    }

    enum AttackType
    {
        min,
        max,
        random,
    }
}
