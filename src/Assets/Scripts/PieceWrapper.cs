/*
 * Runs one board piece. It is set up either from a hand card, which loads two effects from
 * EffectDictionary, or as a token with no effects, and each piece takes a per-side ID from static
 * counters. It then subscribes to BattleObserver streams, and each handler checks data.isBroken,
 * so a destroyed piece stops reacting without unsubscribing. Moves and attacks update StageMng
 * first, then tween the transform and broadcast events. An attack waits on the isWaitingEffect
 * flag, which OnEffectActivate or OnBroken clears. Phase changes on the owner's turn reset the
 * move and attack flags and recolour a bobbing indicator that only the player's own pieces load.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using System.Linq;
using System;

/// <summary>
/// コマのインプットパラメータ
/// </summary>
public class PieceWrapper : PieceBase, IPointerClickHandler, IPointerEnterHandler
{
    public List<(Vector2Int, Vector2Int)> destinations = new();


    /// <summary>
    /// Shared by every instance and never reset here, so IDs keep counting across pieces: two own
    /// pieces and then one enemy piece get own IDs 0 and 1 and enemy ID 0.
    /// </summary>
    public static int myPieceNumber = 0;    //自分の駒のインデックス
    public static int enPieceNumber = 0;    //敵の駒のインデックス

    /// <summary>
    /// Holds all runtime state; the subscription filters and every handler below read and write it.
    /// </summary>
    public PieceData data;

    //エフェクト
    EffectTrigger[] triggers = new EffectTrigger[2];      //駒効果のトリガーインプット
    /// <summary>
    /// Index i of triggers pairs with contents[i]; both are filled only by Initialize, so tokens
    /// leave them null.
    /// </summary>
    EffectContent[] contents = new EffectContent[2];      //駒効果の内容インプット

    //リアクション待機
    private bool isWaitingEffect; // リアクション中に入る

    //マスに付けられるインジケーターオブジェクト
    GameObject signObj;
    /// <summary>
    /// Loaded asynchronously and only for own pieces, so it can be null for a while or for good;
    /// every use checks it first.
    /// </summary>
    SpriteRenderer signRend;
    static readonly Color SIGN_MOVEABLE = new Color32(0, 200, 100, 255);
    static readonly Color SIGN_ATTACKABLE = new Color32(255, 0, 0, 255);

    /// <summary>
    /// 通常コマの生成時の初期化 
    /// </summary>
    /// <param name="handCard"></param>
    /// <param name="cellPos"></param>
    /// <returns></returns>
    public GameObject Initialize(HandCardData handCard, Vector2Int cellPos)
    {
        // Base setup runs before any data field is written.
        base.Initialize(handCard, cellPos);
        //CharacterCardを基に設定
        data.characterData = handCard.characterData;
        data.charaID = handCard.charaID;
        data.name = handCard.characterData.name;
        data.defaultCost = handCard.characterData.cost;
        data.defaultHP = handCard.characterData.hp;
        data.defaultPower = handCard.characterData.power;
        data.cellPos = cellPos;
        data.isMyPiece = handCard.isMyCard;

        //初期設定
        data.isMovable = false;
        data.isAttackable = false;
        data.isBroken = false;
        // Current values start equal to the card defaults and drift from them through effects.
        data.cost = data.defaultCost;
        data.HP = data.defaultHP;
        data.power = data.defaultPower;

        // Takes the next ID from the side's own counter, so IDs are unique only within one side.
        if (handCard.isMyCard)
        {
            data.pieceID = myPieceNumber;
            myPieceNumber++;
        }
        else
        {
            data.pieceID = enPieceNumber;
            enPieceNumber++;
        }

        //エフェクトマネージャーの取得
        EffectMng = GameObject.Find("GameManagers").GetComponent<EffectManager>();

        /////エフェクトの初期化/////

        for (int i = 0; i < 2; i++)
        {
            //トリガー時のタイミング名
            string triggerStr = EffectDictionary.GetEffectTriggerString(data.charaID, i);
            // The trigger string is the key that selects the delegate set; the effect content is
            // looked up separately by charaID and slot.
            Debug.Log(triggerStr);

            //トリガーデリゲートの初期化
            triggers[i] = EffectDictionary.GetEffectTrigger(triggerStr);

            //駒効果の取得を依頼
            var eCont_T = EffectDictionary.GetEffectContent(data.charaID, i);

            //駒効果内容の初期化
            contents[i] = new EffectContent(i, eCont_T);
        }

        // These logs read contents[0] and contents[1], which the loop above has just filled.
        Debug.Log(string.Format("効果0\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[0].target, contents[0].amount, contents[0].content, triggers[0]));
        Debug.Log(string.Format("効果1\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[1].target, contents[1].amount, contents[1].content, triggers[1]));

        // Passing false adds the effect-check subscription that tokens skip.
        SubscriveEvents(false);

        return this.gameObject;
    }
    /// <summary>
    /// トークン駒の生成時の初期化
    /// </summary>
    /// <param name="isMyPiece"></param>
    /// <param name="charaData"></param>
    /// <param name="cellPos"></param>
    /// <returns></returns>
    public GameObject InitializeToken(bool isMyPiece, GameData.CharacterData charaData, Vector2Int cellPos)
    {
        base.InitializeToken(isMyPiece, charaData, cellPos);
        //CharacterCardを基に設定
        data.characterData = charaData;
        // A charaID of -1 and no effect setup mark the token; SubscriveEvents(true) keeps it out
        // of effect checks.
        data.charaID = -1;
        data.name = "棋兵トークン";
        data.defaultCost = charaData.cost;
        data.defaultHP = charaData.hp;
        data.defaultPower = charaData.power;
        data.cellPos = cellPos;
        data.isMyPiece = isMyPiece;
        //初期設定
        data.isMovable = false;
        data.isAttackable = false;
        data.isBroken = false;
        data.cost = data.defaultCost;
        data.HP = data.defaultHP;
        data.power = data.defaultPower;

        if (isMyPiece)
        {
            data.pieceID = myPieceNumber;
            myPieceNumber++;
        }
        else
        {
            data.pieceID = enPieceNumber;
            enPieceNumber++;
        }

        SubscriveEvents(true);

        return this.gameObject;
    }

    /// <summary>
    /// Each Where reruns per event, so setting data.isBroken silences these handlers without
    /// disposing them. Damage is routed only when the event position equals this piece's current
    /// cellPos.
    /// </summary>
    private void SubscriveEvents(bool isToken)
    {
        //フェーズの変更時
        BattleObserver.OnPhaseChanged.Where(_ => !data.isBroken).Subscribe(phase => OnPhaseChanged(phase));
        //被ダメージ
        BattleObserver.OnDamage.Where(_ => !data.isBroken).Where(t => t.pos == data.cellPos)
            .Subscribe(t => OnDammaged(t.amount));
        //効果アクティベートを待つ処理
        BattleObserver.OnEffectActivate.Where(_ => !data.isBroken)
            .Subscribe(contents => OnEffectActivate(contents));

        // Tokens stop here. The effect-check filter below parses as !isBroken || (timing is the
        // destroyed timing && same cell), so a broken piece still gets its own destruction
        // trigger.
        if (isToken)
        {
            return;
        }

        //効果のトリガーチェック
        //ここだけ、とりあえず破壊後にチェックさせる
        BattleObserver.OnEffectCheck.Where(tuple => !data.isBroken || tuple.timing.Equals("この駒の破壊時") && tuple.actPiece.cellPos == data.cellPos)
            .Subscribe(tuple => OnEffectCheck(tuple.timing, tuple.actPiece));
    }

    private void Awake()
    {
        // Started without awaiting, so Awake returns at once and the indicator appears later.
        SetSignObj();
    }

    /// <summary>
    /// 指定可能を知らせる矢印の初期化処理
    /// </summary>
    /// <returns></returns>
    async Task SetSignObj()
    {
        // Awake runs before Initialize, and the wait gives Initialize time to fill data before
        // isMyPiece is read.
        await Task.Delay(500);

        if (!data.isMyPiece)
        {
            return;
        }

        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("Sign_Able");
        await handle.Task;
        signObj = GameObject.Instantiate(handle.Result);
        signRend = signObj.GetComponent<SpriteRenderer>();
        // Placed just above the board at the piece's cell, then tweened between y 0.01 and 0.1 in
        // one-second yoyo loops forever.
        signObj.transform.position = new Vector3(data.cellPos.x, 0.01f, data.cellPos.y);
        signObj.transform.parent = this.gameObject.transform;
        signObj.transform.DOMoveY(0.1f, 1f)
            .SetEase(Ease.InOutQuad)
            .SetLoops(-1, LoopType.Yoyo);
        // Stays hidden until a phase handler shows it.
        signObj.SetActive(false);
    }

    // 引数の位置への移動
    // （ここで、駒のジャンプ移動の処理退避）
    public void OnMove(Vector2Int cellPos)
    {
        // Moving from (2,3) to (2,5) is a Manhattan distance of 2, giving a duration of 0.8s.
        data.isMovable = false;
        Vector2Int distances = cellPos - data.cellPos;
        //歩兵の移動時間の調整
        float duration = 0.4f * (Mathf.Abs(distances.x) + Mathf.Abs(distances.y));
        //ステージマネージャーの駒情報も更新
        StageMng.MoveObjectInCell(data.cellPos, cellPos);
        //実際のスタッツに反映
        data.cellPos = cellPos;
        pieceIndex = cellPos;
        //移動先の座標を取得
        Vector3 pos = GetTransformPositionByIndex(cellPos);
        Debug.Log($"{pos} に移動します。");
        // Unique move areas use a jump arc of height 1.5 instead of a straight slide.
        if (characterData.moveArea.isUnique)
        {
            this.transform.DOJump(pos, 1.5f, 1, duration)
            .SetEase(Ease.Linear);
        }
        else
        {
            this.transform.DOMove(pos, duration)
            .SetEase(Ease.Linear);
        }
        // Observers hear of the move at once, before the tween finishes.
        BattleObserver.Invoke_OnMove(data);

        if (signObj)
            signObj.SetActive(false);
    }

    // 召喚時に実行される処理を記述（エフェクトは別で実行してるので多分いらない）
    public void OnSummon()
    {

    }
    // 引数の位置への攻撃
    public async Task OnAttack(Vector2Int toCellPos)
    {
        BattleObserver.Invoke_OnAttack(data);
        if (signObj)
            signObj.SetActive(false);

        //反応指定時の待機
        isWaitingEffect = true;
        // OnEffectActivate or OnBroken releases this wait, and WaitWhileEffect then adds one more
        // second.
        await WaitWhileEffect();

        // The flag and the target are checked after the wait because a reaction effect may have
        // cleared attackability or emptied the target cell.
        if (data.isAttackable && StageMng.GetObjectInCell(toCellPos) != null)
        {
            data.isAttackable = false;

            //効果のないダメージは、ここ
            BattleObserver.Invoke_OnDamage(toCellPos, data.power);
        }
        // The attacker itself may have taken reaction damage during the wait.
        CheckBroken();

        BattleObserver.Invoke_OnAttacked(data);
    }
    public void OnDammaged(int amount)
    {
        // Plain damage does not clamp, so HP can go below zero before CheckBroken runs.
        data.HP -= amount;
        CheckBroken();
    }
    void OnDammagedByEffect(int amount)
    {
        data.HP -= amount;
        // Effect damage clamps HP to 0 and clears both action flags before breaking the piece.
        if (data.HP <= 0)
        {
            data.HP = 0;
            data.isMovable = false;
            data.isAttackable = false;
            CheckBroken();
        }
    }
    void CheckBroken()
    {
        // The isBroken guard keeps OnBroken from running twice for one piece.
        if (data.HP <= 0 && !data.isBroken)
        {
            OnBroken(data);
        }
    }
    // 駒が破壊された時の処理を記述（エフェクトは別で実行してるので多分いらない）
    public void OnBroken(PieceData piece)
    {
        // Releases any attack still waiting on a reaction.
        isWaitingEffect = false;
        Task.Run(() => Task.Delay(500));
        // The broadcast happens before isBroken is set, so this piece's own filters still pass
        // while handlers of the broken event run.
        BattleObserver.Invoke_OnBroken(piece);
        StageMng.DeactivePiece(data);
        data.isBroken = true;
    }
    // 回復された時の処理を記述
    public void OnHealed(int dif)
    {
        // Healing has no upper cap at defaultHP.
        this.data.HP += dif;
    }
    // 攻撃力増減時の処理を記述
    public void OnPowerChanged(int dif)
    {
        data.power += dif;
        // Power clamps at zero: 3 plus -5 gives 0, not -2.
        if(data.power < 0)
        {
            data.power = 0;
        }
    }

    //攻撃可能状態が切り替わる時実行される関数
    public void OnAttackStateChanged(int state)
    {
        // Only 1 enables; any other amount disables and hides the indicator.
        data.isAttackable = state == 1;
        if (signObj)
            signObj.SetActive(state == 1);
    }

    public void OnEffectCheck(string timing, PieceData actPiece)
    {
        //どっちのトリガーが満たしてるか
        int index = EffectCheck_Trigger(timing, actPiece);

        //条件満たしてなかったら終わる
        if (index != 0 && index != 1)
        {
            // EffectCheck_Trigger returns -1 when neither trigger matches.
            return;
        }

        Debug.Log(string.Format("効果発動前\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[index].target, contents[index].amount, contents[index].content, triggers[index]));


        //誰の効果なのかを示す
        contents[index].SetSourcePiece(data);
        // The source and acting pieces are written into the stored content object before EffectMng
        // receives it.
        contents[index].SetActPiece(actPiece);

        EffectMng.OnEffectTriggered(timing, contents[index]);
    }

    //効果のトリガーが成立しているかを判定する
    int EffectCheck_Trigger(string timing, PieceData actPiece)
    {
        // Slot 0 is tested first, so when both effects match, only effect 0 fires.
        for (int i = 0; i < 2; i++)
        {
            List<bool> bools = new();
            if (triggers[i] == null)
            {
                continue;
            }
            //トリガーが複数あっても全て評価する
            foreach (var eTri in triggers[i].GetInvocationList())
            {
                bools.Add(((EffectTrigger)eTri).Invoke(timing, actPiece, data));
            }

            //トリガーがすべてTRUE
            if (bools[0] && bools[1])
            {
                Debug.Log(string.Format("トリガー{0}を満たしました：{1} / {2}", i, data.name, timing));
                return i;
            }
        }
        return -1;
    }


    void OnEffectActivate(EffectContent[] contents)
    {
        for (int i = 0; i < contents.Length; i++)
        {
            // Only entries that target this piece's current cell apply here.
            if (contents[i] == null || contents[i].targetCellPos != data.cellPos)
            {
                continue;
            }

            switch (contents[i].content)
            {
                case "ダメージ":
                    OnDammagedByEffect(contents[i].amount);
                    break;

                case "回復":
                    OnHealed(contents[i].amount);
                    break;

                case "攻撃力":
                    OnPowerChanged(contents[i].amount);
                    break;

                case "攻撃可能":
                    OnAttackStateChanged(contents[i].amount);
                    break;

                default:
                    break;
            }
        }
        // Any activation event that passes the isBroken filter clears the wait, even when no entry
        // targeted this piece.
        isWaitingEffect = false;
    }

    #region 各フェーズの開始 ----------------------------------------------------
    public void OnPhaseChanged(TurnPhase phase)
    {
        //自分のフェーズじゃなかったら、処理を終える。
        if (this.data.isMyPiece != PhaseManager.isMyTurn)
        {
            return;
        }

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
        if (phase == TurnPhase.start)
        {
            OnStartPhase();
        }


    }
    /// <summary>
    /// Runs at the start of each of the owner's turns to restore both actions.
    /// </summary>
    private void OnStartPhase()
    {
        //攻撃可能
        data.isAttackable = true;
        //移動可能
        data.isMovable = true;
    }

    private void OnSummonPhase()
    {
        if (signObj == null)
            return;

        if (data.isMovable)
        {
            signObj.SetActive(true);
            // Green during the summon phase marks a piece that can still move.
            signRend.color = SIGN_MOVEABLE;
        }
        else
        {
            signObj.SetActive(false);
        }

    }
    private void OnAttackPhase()
    {
        if (signObj == null)
            return;

        if (data.isAttackable)
        {
            signObj.SetActive(true);
            // Red during the attack phase marks a piece that can still attack.
            signRend.color = SIGN_ATTACKABLE;
        }
        else
        {
            signObj.SetActive(false);
        }
    }
    private void OnEndPhase()
    {
        if (signObj == null)
            return;

        signObj.SetActive(false);
    }
    #endregion
    //駒に対して発生する（基本推奨）
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click passes the whole piece data, while hovering passes only the cell.
        StageMng.InvokeCellClicked(data);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StageMng.InvokeCellEnter(data.cellPos);
    }

    public void OnExchangePos(Vector2Int cellPos)
    {
        // Snaps the piece into place with no tween, StageMng update or broadcast, unlike OnMove.
        data.cellPos = cellPos;
        pieceIndex = cellPos;
        this.transform.position = GetTransformPositionByIndex(cellPos);
    }

    async Task WaitWhileAsync(Func<bool> predicate)
    {
        while (predicate())
        {
            // Polls the condition every 50ms until it turns false.
            await Task.Delay(50);
        }
    }
    async Task WaitWhileEffect()
    {
        if (isWaitingEffect)
            await WaitWhileAsync(() => isWaitingEffect);

        // This one-second pause runs even when nothing was waiting.
        await Task.Delay(1000);
    }

    public string getObjectName() => name ?? "";
    
}
