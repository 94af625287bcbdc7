/*
 * Runs the player's side of a board battle as a click-driven state machine. Start fetches the
 * sibling StageManager and BattleUI and the fountain and door objects, then subscribes to the
 * BattleObserver streams, so every click, button press and phase change lands in one handler here.
 * An execute button ("召喚", "移動", "攻撃") sets one of isSummoning, isMoving or isAttacking, using the
 * card or piece held in tmpHandCard or tmpPiece. The next click on a cell, piece, fountain or door
 * then completes or rejects that action. Most outcomes raise the reset event with a message, which
 * OnCanceled handles by clearing all state and showing that text. During preparation, cell clicks
 * place the fountain first and then the door.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class BattleManager : MonoBehaviour
{
    //マネージャー群
    private StageManager StageMng;
    private BattleUI UIMng;

    //泉、扉
    private Fountain myFoun;
    private Fountain enFoun;
    private Door myDoor;
    private Door enDoor;

    //状態
    private HandCardData tmpHandCard;
    /// <summary>
    /// Piece chosen by the last piece click; move, attack and effect confirmation all read it.
    /// </summary>
    private PieceWrapper tmpPiece;
    /// <summary>
    /// Effect choices last passed to OnEffectSelect; the "選択" button matches tmpPiece against them.
    /// </summary>
    private List<EffectContent> tmpContents;
    private bool isSummoning;
    private bool isMoving;
    private bool isAttacking;
    private bool isEffectSelecting;
    /// <summary>
    /// Detail panel toggles: Item1 for the player's own panel, Item2 for the opponent's.
    /// </summary>
    private (bool, bool) isDetailPlaying;
    /// <summary>
    /// Splits preparation cell clicks into fountain placement and then door placement; set true in
    /// Start and only ever cleared afterwards.
    /// </summary>
    private bool isFountainSetting;

    private void Awake()
    {
        // Done in Awake so BattleObserver is initialised before any Start in the scene subscribes
        // to it.
        BattleObserver.Initalize(this.gameObject);
    }

    private void Start()
    {
        StageMng = this.gameObject.GetComponent<StageManager>();
        UIMng = this.gameObject.GetComponent<BattleUI>();
        // Looked up by scene object name, so renaming these objects breaks the lookups.
        myFoun = GameObject.Find("MyFountain").GetComponent<Fountain>();
        enFoun = GameObject.Find("ComFountain").GetComponent<Fountain>();
        myDoor = GameObject.Find("MyDoor").GetComponent<Door>();
        enDoor = GameObject.Find("ComDoor").GetComponent<Door>();

        isSummoning = false;
        isMoving = false;
        isAttacking = false;
        isDetailPlaying = (false, false);
        // Preparation begins with fountain placement.
        isFountainSetting = true;

        // Phase changes are ignored unless the game phase is playing, so turn handling does not
        // run during preparation.
        BattleObserver.OnPhaseChanged
            .Where(p => PhaseManager.GetGamePhase() is GamePhase.playing)
            .Subscribe(phase => OnPhaseChanged(phase));

        BattleObserver.OnGameOver.Subscribe(_ => OnGameOver());
        BattleObserver.OnCardClicked.Subscribe(handCard => OnCardClicked(handCard));
        BattleObserver.OnCellClicked.Subscribe(cellPos => OnCellClicked(cellPos));
        BattleObserver.OnPieceClicked.Subscribe(piece => OnPieceClicked(piece));
        BattleObserver.OnFounClicked.Subscribe(foun => OnFounClicked(foun));
        BattleObserver.OnDoorClicked.Subscribe(t => OnDoorClicked(t.isHuman, t.pos));
        BattleObserver.OnExcuteButtonClicked.Subscribe(text => OnExcuteButtonClicked(text));
        BattleObserver.OnDetailButtonClicked.Subscribe(isMine => OnDetailButtonClicked(isMine));
        BattleObserver.OnEffectSelect.Subscribe(contents => OnEffectSelect(contents));
        BattleObserver.OnEffectSelected.Subscribe(content => OnEffectSelected(content));
        BattleObserver.OnResetState.Subscribe(text => OnCanceled(text));
    }

    /// <summary>
    /// ターン遷移
    /// </summary>
    /// <param name="phase"></param>
    public void OnPhaseChanged(TurnPhase phase)
    {
        // Every turn transition drops any half-finished summon, move, attack or effect choice.
        ResetStates();
        switch (phase)
        {
            case TurnPhase.start:
                OnStartPhase();
                break;
            case TurnPhase.summon:
                OnSummonPhase();
                break;
            case TurnPhase.attack:
                OnAttackPhase();
                break;
            case TurnPhase.end:
                OnEndPhase();
                break;
        }
    }
    private void OnStartPhase()
    {

    }

    private void OnSummonPhase()
    {
        // The prompt is shown only on the player's own turn.
        if (PhaseManager.isMyTurn)
        {
            UIMng.UpdateUI_Message("手札、駒をクリックして\n選択");
        }
    }

    private void OnAttackPhase()
    {
        if (PhaseManager.isMyTurn)
        {
            UIMng.UpdateUI_Message("手札、駒をクリックして\n選択");
        }
    }

    private void OnEndPhase()
    {

    }

    /// <summary>
    /// 駒クリック時
    /// </summary>
    /// <param name="piece"></param>
    public void OnPieceClicked(PieceData piece)
    {
        // Every click handler first closes the detail panels without touching the action flags.
        ResetDetails();
        // A piece on the clicked cell blocks both summoning and moving there.
        if (isSummoning)
        {
            BattleObserver.Invoke_OnResetState("召喚不能：\nそのマスに駒があります");
            return;
        }
        if (isMoving)
        {
            BattleObserver.Invoke_OnResetState("移動不能：\nそのマスに駒があります");
            return;
        }
        if (isAttacking)
        {
            if (piece.isMyPiece)
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\n攻撃対象が自分の駒です");
                return;
            }
            // CheckAndRefleshTable returns a pair; Item2 is used for attack reach here, and Item1
            // for move reach in OnCellClicked.
            if (tmpPiece.CheckAndRefleshTable(piece.cellPos).Item2)
            {
                tmpPiece.OnAttack(piece.cellPos);
                BattleObserver.Invoke_OnResetState("攻撃中...");
            }
            else
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\nそのマスは攻撃範囲外です");
            }
            return;
        }
        // While an effect is being chosen, a piece click only records the piece; the "選択" button
        // confirms it.
        if (isEffectSelecting)
        {
            tmpPiece = StageMng.GetObjectInCell(piece.cellPos).GetComponent<PieceWrapper>();
            return;
        }
        // With no action pending on the player's turn, a piece click selects that piece and clears
        // the card choice, so the next execute button acts on the piece.
        if (PhaseManager.isMyTurn)
        {
            tmpPiece = StageMng.GetObjectInCell(piece.cellPos).GetComponent<PieceWrapper>();
            tmpHandCard = new HandCardData();
            UIMng.UpdateUI_Message("");
        }

    }

    /// <summary>
    /// 泉クリック時
    /// </summary>
    /// <param name="foun"></param>
    public void OnFounClicked(FountainData foun)
    {
        ResetDetails();
        // Unlike OnPieceClicked, this handler clears the flag and the highlighted area itself
        // before raising the reset.
        if (isSummoning)
        {
            isSummoning = false;
            StageMng.HideArea();
            BattleObserver.Invoke_OnResetState("召喚不能：\nそのマスに泉があります");
            return;
        }
        if (isMoving)
        {
            isMoving = false;
            StageMng.HideArea();
            BattleObserver.Invoke_OnResetState("移動不能：\nそのマスに泉があります");
            return;
        }
        if (isAttacking)
        {
            isAttacking = false;
            StageMng.HideArea();
            if (foun.isMyFoun)
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\n攻撃対象が自分の泉です");
                return;
            }
            // Reach is checked against the clicked fountain's cell.
            if (tmpPiece.CheckAndRefleshTable(foun.cellPos).Item2)
            {
                tmpPiece.OnAttack(enFoun.data.cellPos);
                BattleObserver.Invoke_OnResetState("攻撃成功");
            }
            else
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\nそのマスは攻撃範囲外です");
            }
            return;
        }
        // A fountain cannot be the source of an effect, so the prompt is repeated.
        if (isEffectSelecting)
        {
            UIMng.UpdateUI_Message("効果発動可能な駒を選択\nしてください");
        }
    }

    /// <summary>
    /// 扉クリック時
    /// </summary>
    /// <param name="isMyDoor"></param>
    /// <param name="cellPos"></param>
    private void OnDoorClicked(bool isMyDoor, Vector2Int cellPos)
    {
        ResetDetails();
        if (isSummoning)
        {
            isSummoning = false;
            StageMng.HideArea();
            BattleObserver.Invoke_OnResetState("召喚不能：\nそのマスに扉があります");
            return;
        }
        if (isMoving)
        {
            isMoving = false;
            StageMng.HideArea();
            BattleObserver.Invoke_OnResetState("移動不能：\nそのマスに扉があります");
            return;
        }
        if (isAttacking)
        {
            isAttacking = false;
            StageMng.HideArea();
            // The player's own door is rejected before the range check.
            if (isMyDoor)
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\n攻撃対象が自分の扉です");
                return;
            }
            if (tmpPiece.CheckAndRefleshTable(cellPos).Item2)
            {
                tmpPiece.OnAttack(cellPos);
                BattleObserver.Invoke_OnResetState("攻撃成功");
            }
            else
            {
                BattleObserver.Invoke_OnResetState("攻撃不能：\nそのマスは攻撃範囲外です");
            }
            return;
        }
        // A door cannot be the source of an effect, so the prompt is repeated.
        if (isEffectSelecting)
        {
            UIMng.UpdateUI_Message("効果発動可能な駒を選択\nしてください");
        }
    }

    /// <summary>
    /// マスクリック時
    /// </summary>
    /// <param name="cellPos"></param>
    public void OnCellClicked(Vector2Int cellPos)
    {
        // Preparation clicks place objects; any other game phase runs the turn actions below.
        if (PhaseManager.GetGamePhase() is GamePhase.preparation)
        {
            if (isFountainSetting)
            {
                // The player's half of the board is rows 0 to 3; any larger y is the enemy side.
                if (cellPos.y > 3)
                {
                    UIMng.UpdateUI_Message("配置不能：\nそのマスは敵陣です");
                    return;
                }
                myFoun.OnSetFountain(cellPos);
                // The enemy fountain goes to a random column on row 6; Random.Range with ints
                // excludes its upper bound, so the column is 0 to 7.
                enFoun.OnSetFountain(new Vector2Int(UnityEngine.Random.Range(0, 8), 6));
                UIMng.UpdateUI_Message("扉を配置してください");
                isFountainSetting = false;
            }
            else
            {
                if (cellPos.y > 3)
                {
                    UIMng.UpdateUI_Message("配置不能：\nそのマスは敵陣です");
                    return;
                }
                // Any occupied cell is rejected; at this point only the fountain has been placed.
                if (StageMng.GetObjectInCell(cellPos) != null)
                {
                    UIMng.UpdateUI_Message("配置不能：\nそのマスに泉があります");
                    return;
                }
                // Cells that protect the player's fountain cannot hold the door.
                List<Vector2Int> protectingCells
                    = StageMng.GetProtectingCells(myFoun.data.cellPos,myFoun.data.isMyFoun).GetAllCells();
                if (JudgeProtectingFoun(cellPos, protectingCells))
                {
                    UIMng.UpdateUI_Message("配置不能：\nそのマスは泉を守るマスのため配置できません");
                    return;
                }
                UIMng.UpdateUI_Message("");
                GameObject.Find("MyDoor").GetComponent<Door>().OnSetDoor(cellPos);
                GameObject.Find("ComDoor").GetComponent<Door>()
                .OnSetDoor(new Vector2Int(UnityEngine.Random.Range(0, 8), 7));
                // Game start is raised only after both doors are placed.
                BattleObserver.Invoke_OnGameStart();
            }

        }
        else
        {
            ResetDetails();
            if (isSummoning)
            {
                // Summoning is limited to rows 0 to 3, the same half used for placement.
                if (cellPos.y > 3)
                {
                    BattleObserver.Invoke_OnResetState("召喚不能：\nそのマスは敵陣です");
                    return;
                }
                // The summon is raised with the card remembered from OnCardClicked.
                BattleObserver.Invoke_OnSummon(tmpHandCard, cellPos);
                BattleObserver.Invoke_OnResetState("召喚成功");
                return;
            }
            if (isMoving)
            {
                // Item1 of the pair is the move-reach result.
                if (tmpPiece.CheckAndRefleshTable(cellPos).Item1)
                {
                    tmpPiece.OnMove(cellPos);
                    BattleObserver.Invoke_OnResetState("移動成功");
                }
                else
                {
                    BattleObserver.Invoke_OnResetState("移動不能：\n移動範囲外です");
                }
                return;
            }
            // During an attack, an empty cell has no target, so the attack is cancelled.
            if (isAttacking) { BattleObserver.Invoke_OnResetState("攻撃不能：\nそのマスに駒はありません"); }
        }
    }

    /// <summary>
    /// 手札クリック時
    /// </summary>
    /// <param name="handCard"></param>
    public void OnCardClicked(HandCardData handCard)
    {
        ResetDetails();
        // Clicking a card while any action is pending cancels that action instead of selecting the
        // card.
        if (isSummoning)
        {
            BattleObserver.Invoke_OnResetState("キャンセルされました");
            return;
        }
        if (isMoving)
        {
            BattleObserver.Invoke_OnResetState("キャンセルされました");
            return;
        }
        if (isAttacking)
        {
            BattleObserver.Invoke_OnResetState("キャンセルされました");
            return;
        }
        // Card clicks are ignored while an effect is being chosen.
        if (isEffectSelecting) { return; }
        // Only the player's own cards are remembered; clicking an enemy card keeps the previous
        // tmpHandCard.
        if (handCard.isMyCard)
        {
            tmpHandCard = handCard;
        }
        // Clearing the piece keeps card and piece selection exclusive of each other.
        tmpPiece = null;
        UIMng.UpdateUI_Message("");
    }

    /// <summary>
    /// ボタンクリック時
    /// 文字列を判別してどの処理かを行う
    /// </summary>
    /// <param name="text"></param>
    public void OnExcuteButtonClicked(string text)
    {
        ResetDetails();
        // "選択" is handled on either side's turn and confirms an effect: the first content whose
        // source pieceID matches tmpPiece is chosen.
        if (text.Equals("選択"))
        {
            if (tmpPiece == null)
            {
                UIMng.UpdateUI_Message("効果発動可能な駒を選択\nしてください");
                return;
            }
            foreach (var content in tmpContents)
            {
                if (tmpPiece.data.pieceID == content.sourcePiece.pieceID)
                {
                    BattleObserver.Invoke_OnEffectSelected(content);
                    BattleObserver.Invoke_OnResetState("効果が選択されました");
                    return;
                }
            }
            UIMng.UpdateUI_Message("効果発動可能な駒を選択\nしてください");
            return;
        }
        // The other buttons only act on the player's own turn.
        if (PhaseManager.isMyTurn)
        {
            switch (text)
            {
                case "召喚":
                    // The card cost is compared with the player's fountain energy; for example, a
                    // cost of 3 against an energy of 2 is rejected.
                    if (tmpHandCard.characterData.cost > myFoun.data.energy)
                    {
                        BattleObserver.Invoke_OnResetState("召喚不能：\nコストが足りません");
                        return;
                    }
                    UIMng.UpdateUI_Message("召喚先を選択してください");
                    isSummoning = true;
                    break;
                case "移動":
                    if (!tmpPiece.data.isMovable)
                    {
                        BattleObserver.Invoke_OnResetState("移動不能：\nその駒は移動不能状態です");
                        return;
                    }
                    // The second argument is true for the move area and false for the attack area,
                    // as the two cases show.
                    StageMng.IndicateArea(tmpPiece.data, true);
                    UIMng.UpdateUI_Message(tmpPiece.data.name + "\nの移動先を選択してください");
                    isMoving = true;
                    break;
                case "攻撃":
                    if (!tmpPiece.data.isAttackable)
                    {
                        BattleObserver.Invoke_OnResetState("攻撃不能：\nその駒は攻撃不能状態です");
                        return;
                    }
                    StageMng.IndicateArea(tmpPiece.data, false);
                    UIMng.UpdateUI_Message("攻撃先を選択してください");
                    isAttacking = true;
                    break;
                // Unrecognised button text does nothing.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 詳細ボタンクリック時
    /// </summary>
    /// <param name="isMine"></param>
    private void OnDetailButtonClicked(bool isMine)
    {
        // Each panel toggles on its own; the other panel's flag is left unchanged.
        if (isMine)
        {
            isDetailPlaying.Item1 = !isDetailPlaying.Item1;
            UIMng.UpdateUI_Detail(isMine,isDetailPlaying.Item1);
            if (isDetailPlaying.Item1) { UIMng.UpdateUI_Message(""); }
        }
        else
        {
            isDetailPlaying.Item2 = !isDetailPlaying.Item2;
            UIMng.UpdateUI_Detail(isMine,isDetailPlaying.Item2);
            if (isDetailPlaying.Item2) { UIMng.UpdateUI_Message(""); }
        }
    }

    /// <summary>
    /// 発動する効果を選ぶ状態になったとき
    /// </summary>
    /// <param name="contents"></param>
    private void OnEffectSelect(List<EffectContent> contents)
    {
        // Enters effect selection and highlights each source piece's cell; OnEffectSelected clears
        // the highlights with HideArea.
        isEffectSelecting = true;
        tmpContents = contents;
        UIMng.UpdateUI_Message("効果を発動する駒を\n１つ選択してください");

        for (int i = 0; i < contents.Count; i++)
        {
            string log = "highlight: ";
            log += contents[i].sourcePiece.cellPos.ToString();
            Debug.Log(log);
            StageMng.IndicateSpot(contents[i].sourcePiece.cellPos);
        }
    }

    /// <summary>
    /// 発動する効果を選んだとき
    /// </summary>
    /// <param name="content"></param>
    private void OnEffectSelected(EffectContent content)
    {
        isEffectSelecting = false;
        UIMng.UpdateUI_Message("");
        StageMng.HideArea();
    }

    /// <summary>
    /// 状態を初期化するとき
    /// </summary>
    /// <param name="text"></param>
    private void OnCanceled(string text)
    {
        // Handler for the reset event: clears all state, then shows the message, which overwrites
        // the blank message set by ResetStates.
        ResetStates();
        UIMng.UpdateUI_Message(text);
    }

    /// <summary>
    /// 試合が終了したとき
    /// </summary>
    public void OnGameOver()
    {
        ResetStates();
    }

    /// <summary>
    /// 状態を初期化するメソッド
    /// </summary>
    private void ResetStates()
    {
        // Full reset of the selection, every action flag, the highlights, the message and the
        // detail panels.
        tmpPiece = null;
        tmpHandCard = new HandCardData();
        isSummoning = false;
        isMoving = false;
        isAttacking = false;
        isEffectSelecting = false;
        isDetailPlaying = (false, false);
        StageMng.HideArea();
        UIMng.UpdateUI_Message("");
        UIMng.HideDetails();
    }

    /// <summary>
    /// 詳細をリセットするメソッド
    /// </summary>
    private void ResetDetails()
    {
        // Closes only the detail panels, so click handlers can use it without dropping a pending
        // action.
        isDetailPlaying = (false, false);
        UIMng.HideDetails();
    }

    /// <summary>
    /// タイトルに戻る処理。
    /// </summary>
    public void BackTitle()
    {
        // Adds a new SceneChanger component on each call and triggers it at once.
        this.gameObject.AddComponent<SceneChanger>().OnClick();
    }

    /// <summary>
    /// 効果発動の処理中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsEffectSelecting()
    {
        return isEffectSelecting;
    }

    /// <summary>
    /// 引数のマスが泉を守るマス状態かどうか確認するメソッド
    /// </summary>
    /// <param name="cellPos"></param>
    /// <param name="protectingCells"></param>
    /// <returns></returns>
    private bool JudgeProtectingFoun(Vector2Int cellPos,List<Vector2Int> protectingCells)
    {
        // Linear search; Vector2Int equality compares both x and y.
        for (int i = 0; i < protectingCells.Count; i++)
        {
            if(protectingCells[i] == cellPos) { return true; }
        }
        return false;
    }
}
