using DG.Tweening;
using System.Collections.Generic;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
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


    public static int myPieceNumber = 0;    //自分の駒のインデックス
    public static int enPieceNumber = 0;    //敵の駒のインデックス

    public PieceData data;

    //エフェクト
    EffectTrigger[] triggers = new EffectTrigger[2];      //駒効果のトリガーインプット
    EffectContent[] contents = new EffectContent[2];      //駒効果の内容インプット

    //リアクション待機
    private bool isWaitingEffect; // リアクション中に入る

    //マスに付けられるインジケーターオブジェクト
    GameObject signObj;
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
        data.cost = data.defaultCost;
        data.HP = data.defaultHP;
        data.power = data.defaultPower;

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
            Debug.Log(triggerStr);

            //トリガーデリゲートの初期化
            triggers[i] = EffectDictionary.GetEffectTrigger(triggerStr);

            //駒効果の取得を依頼
            var eCont_T = EffectDictionary.GetEffectContent(data.charaID, i);

            //駒効果内容の初期化
            contents[i] = new EffectContent(i, eCont_T);
        }

        Debug.Log(string.Format("効果0\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[0].target, contents[0].amount, contents[0].content, triggers[0]));
        Debug.Log(string.Format("効果1\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[1].target, contents[1].amount, contents[1].content, triggers[1]));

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

    private void SubscriveEvents(bool isToken)
    {
        //フェーズの変更時
        BattleObserver.OnPhaseChanged.Where(_ => !data.isBroken).Subscribe(phase => OnPhaseChanged(phase));
        //被ダメージ
        BattleObserver.OnDamage.Where(_ => !data.isBroken).Where(t => t.Item1 == data.cellPos)
            .Subscribe(t => OnDammaged(t.Item2));
        //効果アクティベートを待つ処理
        BattleObserver.OnEffectActivate.Where(_ => !data.isBroken)
            .Subscribe(contents => OnEffectActivate(contents));

        if (isToken)
        {
            return;
        }

        //効果のトリガーチェック
        //ここだけ、とりあえず破壊後にチェックさせる
        BattleObserver.OnEffectCheck.Where(tuple => !data.isBroken || tuple.Item1.Equals("この駒の破壊時") && tuple.Item2.cellPos == data.cellPos)
            .Subscribe(tuple => OnEffectCheck(tuple.Item1, tuple.Item2));
    }

    private void Awake()
    {
        SetSignObj();
    }

    /// <summary>
    /// 指定可能を知らせる矢印の初期化処理
    /// </summary>
    /// <returns></returns>
    async Task SetSignObj()
    {
        await Task.Delay(500);

        if (!data.isMyPiece)
        {
            return;
        }

        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("Sign_Able");
        await handle.Task;
        signObj = GameObject.Instantiate(handle.Result);
        signRend = signObj.GetComponent<SpriteRenderer>();
        signObj.transform.position = new Vector3(data.cellPos.x, 0.01f, data.cellPos.y);
        signObj.transform.parent = this.gameObject.transform;
        signObj.transform.DOMoveY(0.1f, 1f)
            .SetEase(Ease.InOutQuad)
            .SetLoops(-1, LoopType.Yoyo);
        signObj.SetActive(false);
    }

    // 引数の位置への移動
    // （ここで、駒のジャンプ移動の処理退避）
    public void OnMove(Vector2Int cellPos)
    {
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
        await WaitWhileEffect();

        if (data.isAttackable && StageMng.GetObjectInCell(toCellPos) != null)
        {
            data.isAttackable = false;

            //効果のないダメージは、ここ
            BattleObserver.Invoke_OnDamage(toCellPos, data.power);
        }
        CheckBroken();

        BattleObserver.Invoke_OnAttacked(data);
    }
    public void OnDammaged(int amount)
    {
        data.HP -= amount;
        CheckBroken();
    }
    void OnDammagedByEffect(int amount)
    {
        data.HP -= amount;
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
        if (data.HP <= 0 && !data.isBroken)
        {
            OnBroken(data);
        }
    }
    // 駒が破壊された時の処理を記述（エフェクトは別で実行してるので多分いらない）
    public void OnBroken(PieceData piece)
    {
        isWaitingEffect = false;
        Task.Run(() => Task.Delay(500));
        BattleObserver.Invoke_OnBroken(piece);
        StageMng.DeactivePiece(data);
        data.isBroken = true;
    }
    // 回復された時の処理を記述
    public void OnHealed(int dif)
    {
        this.data.HP += dif;
    }
    // 攻撃力増減時の処理を記述
    public void OnPowerChanged(int dif)
    {
        data.power += dif;
        if(data.power < 0)
        {
            data.power = 0;
        }
    }

    //攻撃可能状態が切り替わる時実行される関数
    public void OnAttackStateChanged(int state)
    {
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
            return;
        }

        Debug.Log(string.Format("効果発動前\n内容：{0}　{1}　{2}\nトリガー：{3}",
            contents[index].target, contents[index].amount, contents[index].content, triggers[index]));


        //誰の効果なのかを示す
        contents[index].SetSourcePiece(data);
        contents[index].SetActPiece(actPiece);

        EffectMng.OnEffectTriggered(timing, contents[index]);
    }

    //効果のトリガーが成立しているかを判定する
    int EffectCheck_Trigger(string timing, PieceData actPiece)
    {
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
        StageMng.InvokeCellClicked(data);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StageMng.InvokeCellEnter(data.cellPos);
    }

    public void OnExchangePos(Vector2Int cellPos)
    {
        data.cellPos = cellPos;
        pieceIndex = cellPos;
        this.transform.position = GetTransformPositionByIndex(cellPos);
    }

    async Task WaitWhileAsync(Func<bool> predicate)
    {
        while (predicate())
        {
            await Task.Delay(50);
        }
    }
    async Task WaitWhileEffect()
    {
        if (isWaitingEffect)
            await WaitWhileAsync(() => isWaitingEffect);

        await Task.Delay(1000);
    }

    public string getObjectName() => name ?? "";
    
}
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
        DOTween.Sequence()
            .Append(moRend.material.DOFade(1, 0))
            .Append(moRend.material.DOFade(0, 0.3f))
            .AppendCallback(() => { mo.SetActive(false); });
    }
}

/// <summary>
/// マスの管理者(ステージに付く)
/// </summary>
public class StageManager : MonoBehaviour
{
    GameObject[][] stageMap = new GameObject[8][];//ジャグ配列

    public List<PieceWrapper> myPieceList = new();
    public List<PieceWrapper> enPieceList = new();

    List<GameObject> myTerminalList = new();
    List<GameObject> enTerminalList = new();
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

    public void MoveObjectInCell(Vector2Int fromCell, Vector2Int toCell)
    {
        var obj = GetObjectInCell(fromCell);
        SetObjectInCell(fromCell, null);
        SetObjectInCell(toCell, obj);
    }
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
        if (result.Equals(""))
        {
            //object名は「自分のユニット名」と表示する
            var p = obj.GetComponent<PieceWrapper>().data;
            return (p.isMyPiece ? "自分" : "相手") + " の " + p.name;

        }
        return result;
    }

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
        var obj = GetObjectInCell(piece.cellPos);
        SetObjectInCell(piece.cellPos, null);
        list.Remove(obj.GetComponent<PieceWrapper>());
        terminal.Add(obj);
        obj.transform.position = STACK_PIECE_POS;
        obj.SetActive(false);
    }

    public ProtectingCells GetProtectingCells(Vector2Int cellPos, bool isMine)
    {
        ProtectingCells cells = new();
        int sign = isMine ? 1 : -1;
        Vector2Int cell = cellPos + new Vector2Int(0, sign);
        Limit lim = isMine ? new Limit(0, 3) : new Limit(4, 7);
        while (isMine ? cell.y < 4 : cell.y > 3)
        {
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
    public int GetAllHardness()
    {
        int fr = frontHardness != 0 ? frontHardness : 1;
        int le = leftHardness != 0 ? leftHardness : 1;
        int ri = rightHardness != 0 ? rightHardness : 1;
        return Mathf.Abs(fr * le * ri);
    }
}

public class UnityEventAppend : MonoBehaviour
{
    // イベントに情報を入れて使えるように変換する
    [System.Serializable]
    public class UnityEventTurnPhase : UnityEvent<TurnPhase> { }
    [System.Serializable]
    public class UnityEventVector2Int : UnityEvent<Vector2Int> { }
    [System.Serializable]
    public class UnityEventSummon : UnityEvent<HandCardData, Vector2Int> { }
}
