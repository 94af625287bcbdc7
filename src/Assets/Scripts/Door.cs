/*
 * Runs one side's door on the battle board: it builds and shuffles that side's deck from a JSON
 * file, keeps the hand as pooled card objects, and spawns pieces onto board cells. Start
 * subscribes to BattleObserver streams, so game start, phase changes, summons, damage and effects
 * all reach the door as events rather than direct calls. remainDeck counts both cards drawn and
 * damage taken, and a draw attempted at zero or below ends the game for this side. Token and
 * reversi pieces are queued in onHold and only get eventOnSummonSuccess on the next phase change,
 * while hand summons get it at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static DeckRegistration;

public class Door : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    /// <summary>
    /// Looked up once in Start, so the summon, click and cell helpers below expect Start to have
    /// run first.
    /// </summary>
    private StageManager StageMng;
    /// <summary>
    /// Kept in step with handObjList: GenerateHandCard adds to both and DeactiveCard removes from
    /// both.
    /// </summary>
    public List<HandCardData> handList = new List<HandCardData>();
    private List<GameObject> handObjList = new List<GameObject>();
    /// <summary>
    /// Pool of hidden hand-card objects; GenerateHandCard reuses these before instantiating new
    /// ones.
    /// </summary>
    private List<GameObject> stackObjList = new List<GameObject>();
    // ドアを開けるスクリプト
    private DoorOpener Opener;

    // ドアの所属
    private bool isMyDoor;

    // セルポジション
    public Vector2Int cellPos;

    // デッキ枚数
    private int remainDeck;
    /// <summary>
    /// Raised straight after a hand summon, but for token and reversi pieces only when
    /// OnPhaseChanged flushes onHold.
    /// </summary>
    [SerializeField]
    private UnityEngine.Events.UnityEvent<PieceData> eventOnSummonSuccess;

    // 手札の整理間隔
    private readonly Vector3 HAND_ADJUST_UNIT = new Vector3(1.5f, 0, 0);

    // 手札のオブジェクトを集めておく静止状態の座標
    private readonly Vector3 STACK_CARD_POS = new Vector3(-10, 0, 0);


    // デッキJsonデータ
    DeckRegistration.Deck deckData;

    // デッキリスト
    List<Card> deck;

    // プレハブ
    HandCard handCardPrefab;

    // カウント変数
    private int pieceID;
    /// <summary>
    /// Token and reversi pieces waiting for their eventOnSummonSuccess call; stays null until
    /// something is queued and is reset to null after each flush.
    /// </summary>
    List<PieceData> onHold;

    /// <summary>
    /// The subscription filters read isMyDoor and cellPos when an event is emitted, not when
    /// subscribing, so setting isMyDoor after binding still takes effect.
    /// </summary>
    private async void Start()
    {
        // Eventのバインド

        #region EventBinding
        // ゲームスタート
        BattleObserver.OnGameStart
            .Subscribe(unit => { },
            () =>
            {
                // Runs in the completion callback rather than onNext, so the opening draw happens
                // when the game-start stream completes.
                OnGameStart();
            });

        // フェイズ
        BattleObserver.OnPhaseChanged
            .Where(p => PhaseManager.GetGamePhase() == GamePhase.playing).Subscribe(phase =>
            {
                // Only emitted while the overall game phase is playing.
                OnPhaseChanged(phase);
            });

        // カード召喚
        BattleObserver.OnSummon
            .Where((tuple) => isMyDoor == tuple.handCard.isMyCard).Subscribe(tuple =>
                {
                    // Each door reacts only to summons of cards from its own side.
                    OnSummon(tuple.handCard, tuple.cellPos);
                });

        // ドアへのダメージ
        BattleObserver.OnDamage
            .Where((t) => t.pos == cellPos).Subscribe(_ =>
            {
                // Only damage aimed at this door's own cell lowers its deck count.
                OnDammaged();
            });

        // 効果発動
        BattleObserver.OnEffectActivate.Subscribe(contents =>
        {
            OnEffectActivate(contents);
        });

        #endregion

        // ローカルフラグを初期化（どっちのドアか）
        isMyDoor = this.gameObject.CompareTag("MyBattleObj");

        // ゲームマネージャー系のゲームオブジェクトを参照にしとく
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();
        Opener = gameObject.GetComponent<DoorOpener>();

        // Needs isMyDoor set first, because it picks which deck path to read.
        OnLoad();
        var handle = Addressables.LoadAssetAsync<GameObject>("HandCard_Obj");
        await handle.Task;
        // The hand-card prefab only becomes available after this await, once the deck has already
        // been loaded.
        handCardPrefab = handle.Result.GetComponent<HandCard>();
    }

    // もろもろ初期化
    private void OnLoad()
    {


        // デッキ読込
       var chosenDeckData = GameObject.Find("ChosenDeckData").GetComponent<ChosenDeckData>();
        ChosenDeckPass deckPass =  chosenDeckData.deckPass;

        // Each side reads its own deck file.
        string path = isMyDoor ? deckPass.myDeck : deckPass.enDeck;


        // If the file is missing, deck stays null and remainDeck stays 0.
        if (File.Exists(path))
        {
            // ファイルを読み込んで文字列変数に格納
            string jsonData = File.ReadAllText(path);

            // jsonファイルからDeck型データに追加
            deckData = JsonUtility.FromJson<Deck>(jsonData);

            // Cardデータをdeckに格納
            deck = new List<Card>();
            int cardNumber = 0;
            // Each card entry is added card_number times; entries with zero or negative counts add
            // nothing.
            for (int i = deckData.cards.Count - 1; i >= 0; i--)
            {
                if (deckData.cards[i].card_number > 0)
                {
                    for (int j = 0; j < deckData.cards[i].card_number; j++)
                    {
                        deck.Add(deckData.cards[i]);
                        cardNumber++;
                    }
                }
            }

            // シャッフル
            for (int i = deck.Count - 1; i > 0; i--)
            {
                // The upper bound of the int Range overload is exclusive, so i + 1 lets element i
                // stay in place; with 3 cards the first pass picks an index from 0 to 2.
                int randomIndex = UnityEngine.Random.Range(0, i + 1);

                // 要素を交換
                Card temp = deck[i];
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }

            // Starts as the full expanded deck size and is lowered by both draws and damage.
            remainDeck = deck.Count;
        }
    }

    // 初期配置
    public void OnSetDoor(Vector2Int cellPos)
    {
        this.cellPos = cellPos;
        // Grid x maps to world x and grid y maps to world z.
        transform.position = new Vector3(cellPos.x, 0, cellPos.y);
        GameObject.Find("GameManagers").GetComponent<StageManager>().SetObjectInCell(cellPos, gameObject);

    }


    // ゲームのスタート処理
    public async Task OnGameStart()
    {
        // 3枚ドロー
        for (int i = 0; i < 3; i++)
        {
            await DrawCard();
        }
    }

    // フェイズが変わったときの処理
    public void OnPhaseChanged(TurnPhase phase)
    {

        // 召喚見合わせていたコマを設置
        if (onHold != null)
        {
            // Queued pieces are flushed on every phase change, whichever phase it is, before the
            // switch below.
            foreach (PieceData piece in onHold)
            {
                // コマを設置した瞬間状態異常起こる
                eventOnSummonSuccess.Invoke(piece);
            }
            onHold = null;
        }

        // フェイズの変わり方によって処理変更
        switch (phase)
        {
            // ターン開始 
            case TurnPhase.start:
                {
                    // 自分のターンの時
                    if (isMyDoor != PhaseManager.isMyTurn)
                    {
                        // Draws only on the turn start that belongs to this door's side.
                        break;
                    }

                    // ドロー
                    Debug.Log("start: draw");
                        // Not awaited, so the phase handler returns before the card object is
                        // ready.
                        DrawCard();
                }
                break;
            // いないなら無視
            default:
                break;

        }

    }

    // 召喚
    public void OnSummon(HandCardData handCard, Vector2Int cellPos)
    {
        // コマと手札の召喚・破棄
        SummonPiece(handCard, cellPos);


        // ドアを開閉
        Opener.OpenDoor();

    }

    // 効果発動
    private void OnEffectActivate(EffectContent[] contents)
    {
        // Every door receives the whole effect array, so each entry is filtered by its target
        // cell.
        for (int i = 0; i < contents.Length; i++)
        {
            // 記録なければ飛ばす
            if (contents[i] == null)
            {
                continue;
            }

            // ドアへの干渉以外飛ばす
            if (contents[i].targetCellPos != cellPos)
            {
                continue;
            }

            Debug.Log("扉が対象の効果発動：" + contents[i].content);

            // 効果の内容によって分岐
            switch (contents[i].content)
            {
                // ドロー
                case "ドロー":
                    DrawCard();
                    break;

                // 召喚
                case "召喚":
                    SummonToken(contents[i].actPiece);
                    break;

                // ダメージ
                case "ダメージ":
                    // Each point of amount removes one deck count; an amount of zero or less does
                    // nothing.
                    for (int j = 0; j < contents[i].amount; j++)
                    {
                        OnDammaged();
                    }
                    break;

                // リバーシ
                case "リバーシ":
                    // amount is passed on as the reversi direction type that GetReversiPos reads.
                    SummonReversi(contents[i].sourcePiece, contents[i].amount);
                    break;

                // その他は飛ばす
                default:
                    break;
            }
        }
    }

    // ドアへのダメージ
    public void OnDammaged()
    {
        // Damage only lowers the count and can take it below zero; the loss check happens on the
        // next DrawCard.
        remainDeck--;
    }

    /// <summary>
    /// クリックされたときのイベント
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on the door are forwarded as clicks on its cell.
        StageMng.InvokeCellClicked(cellPos);
    }

    /// <summary>
    /// カーソル乗せたときのイベント
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        StageMng.InvokeCellEnter(cellPos);
    }



    #region UseCard_Draw

    /// <summary>
    /// 手札を引く
    /// </summary>
    public async Task DrawCard()
    {
        // デッキの上から引く
        int cardNumber = this.isMyDoor ? HandCard.myCardNumber : HandCard.enCardNumber;

        // デッキがなくなったとき敗北
        if (remainDeck <= 0)
        {
            // Loss is reported before the door hides itself and no card is taken.
            BattleObserver.Invoke_OnGameOver(isMyDoor, gameObject);
            gameObject.SetActive(false);
            return;
        }
        // The deck index comes from a static counter on HandCard chosen by side, not from
        // remainDeck.
        int cardID = deck[cardNumber].cardID;

        // 手札を生成
        await GenerateHandCard(cardID);

        // 手札の位置調整
        AdjustHandPos();

        remainDeck--;
    }

    /// <summary>
    /// プレハブから手札の生成
    /// </summary>
    /// <param name="charaID"></param>
    /// <returns></returns>
    private async Task GenerateHandCard(int charaID)
    {
        // スポーンする座標を決める(待機状態のオブジェクトがあるならそれを再利用)
        GameObject target = null;
        // Reuses the oldest pooled object and drops it from the pool only after Initialize has
        // finished.
        if (stackObjList.Count > 0)
        {
            GameObject stack = stackObjList[0];
            stack.SetActive(true);
            target = stack;
            await target.GetComponent<HandCard>().Initialize(charaID, isMyDoor);
            stackObjList.RemoveAt(0);
        }
        else
        {
            // オブジェクトを生成
            target = await Instantiate(handCardPrefab)
                .Initialize(charaID, isMyDoor);
            // Initialize returns the card's GameObject, which is then shown.
            target.SetActive(true);
        }

        // リストに入れる
        handList.Add(target.GetComponent<HandCard>().data);
        handObjList.Add(target);
    }

    /// <summary>
    /// 手札の位置調整
    /// </summary>
    private void AdjustHandPos()
    {
        // Centers the hand on the local origin: 3 cards start at -1 × 2 / 2 × 1.5 = -1.5, giving x
        // = -1.5, 0, 1.5; 4 cards give -2.25, -0.75, 0.75, 2.25.
        Vector3 pos = (-1 * (handObjList.Count - 1) / 2f) * HAND_ADJUST_UNIT;
        for (int i = 0; i < handObjList.Count; i++)
        {
            handObjList[i].transform.localPosition = pos + i * HAND_ADJUST_UNIT;
        }
    }

    /// <summary>
    /// 手札を削除する
    /// </summary>
    /// <param name="hand"></param>
    public void DeactiveCard(HandCardData hand)
    {
        GameObject target = null;
        HandCardData remove = new HandCardData();
        // Only the first entry with a matching cardID is removed, so of two copies with the same
        // ID just one leaves the hand.
        foreach (HandCardData card in handList)
        {
            if (card.cardID == hand.cardID)
            {
                // 消すやつを特定
                target = GameObject.Find(card.isMyCard ? "MyHand" + card.cardID.ToString("00") : "EnHand" + card.cardID.ToString("00"));
                remove = card;
                break;
            }
        }

        // 手札のリスト削除
        handList.Remove(remove);

        // 手札のゲームオブジェクトリスト削除
        handObjList.Remove(target);

        // 待機状態のゲームオブジェクトリストに追加
        stackObjList.Add(target);

        // 移動
        target.transform.position = STACK_CARD_POS;

        // 所定の位置に移動させて待機
        target.SetActive(false);

    }
    /// <summary>
    /// コマを召喚する
    /// </summary>
    /// <param name="handCard"></param>
    /// <param name="cellPos"></param>
    /// <returns></returns>
    public async Task SummonPiece(HandCardData handCard, Vector2Int cellPos)
    {
        // プレハブをロード
        var handle = Addressables.LoadAssetAsync<GameObject>("pref_piece" + handCard.characterData.id.ToString("00"));
        // The prefab key uses a two-digit character id, for example id 3 loads "pref_piece03".
        await handle.Task;

        // 少し待って
        await Task.Delay(300);

        // コマを生成
        GameObject pieceObj = Instantiate(handle.Result.GetComponent<PieceWrapper>())
        .Initialize(handCard, cellPos);

        // 名前を付ける My/En - ゲーム内ID(3桁)
        pieceObj.name = isMyDoor ? "MyPiece" + pieceID.ToString("000") : "EnPiece" + pieceID.ToString("000");

        //　セルにセット
        StageMng.SetObjectInCell(cellPos, pieceObj);

        // 手札からのカードを非表示
        DeactiveCard(handCard);

        // 手札の位置調整
        AdjustHandPos();
        // Hand removal and re-centering are done before the success events are raised.
        PieceData piece = pieceObj.GetComponent<PieceWrapper>().data;

        eventOnSummonSuccess.Invoke(piece);
        BattleObserver.Invoke_OnSummonSuccess(piece);
        // One counter per door, shared by hand, token and reversi summons; the three-digit name
        // turns 5 into "MyPiece005".
        pieceID++;

    }

    /// <summary>
    /// トークンを召喚する
    /// </summary>
    public async Task SummonToken(PieceData brokenPiece)
    {
        Debug.Log("トークン召喚開始");
        // 召喚できる位置を調べる
        Vector2Int tokenPos = GetTokenPos();

        // (-1, -1) is the "no free cell" result from GetTokenPos, and the summon is abandoned.
        if (tokenPos == new Vector2Int(-1, -1))
        {
            return;
        }



        // プレハブをロード
        var handle = Addressables.LoadAssetAsync<GameObject>("pref_token00");
        await handle.Task;

        // コマを生成
        GameObject pieceObj = Instantiate(handle.Result.GetComponent<PieceWrapper>())
        .InitializeToken(isMyDoor, brokenPiece.characterData, tokenPos);

        // 名前を付ける My/En - ゲーム内ID(3桁)
        pieceObj.name = isMyDoor ? "MyPiece" + pieceID.ToString("000") : "EnPiece" + pieceID.ToString("000");

        //　セルにセット
        StageMng.SetObjectInCell(tokenPos, pieceObj);

        if (onHold == null)
        {
            onHold = new List<PieceData>();
        }
        // Queued so that its summon event fires on the next phase change instead of right away.
        onHold.Add(pieceObj.GetComponent<PieceWrapper>().data);
        pieceID++;

        // ドアを開閉
        Opener.OpenDoor();

    }

    /// <summary>
    /// トークンの召喚に適した場所を見つける
    /// </summary>
    /// <returns></returns>
    private Vector2Int GetTokenPos()
    {
        // 後ろのセルを参照
        int direction = isMyDoor ? 1 : -1;
        // Tries the cell behind the door first, then the cell in front; x always stays the door's
        // column.
        Vector2Int target;
        for (int i = 0; i < 2; i++)
        {
            // For this side's door at (3, 0), direction is 1, so it checks (3, 1) and then (3,
            // -1).
            target = i == 0 ? new Vector2Int(cellPos.x, cellPos.y + direction) : new Vector2Int(cellPos.x, cellPos.y - direction);
            // 座標適正をチェック
            if (target.y >= 0 && 7 >= target.y)
            {
                // 空のセルはあるかチェック
                if (StageMng.GetObjectInCell(target) == null)
                {
                    // Only rows 0 through 7 count, and only cells with nothing registered in
                    // StageManager.
                    return target;
                }
            }
        }
        return new Vector2Int(-1, -1);
    }

    /// <summary>
    /// 逆側から召喚する
    /// </summary>
    private async Task SummonReversi(PieceData sourcePiece, int type)
    {
        // 召喚できる位置を調べる
        Vector2Int reversiPos = GetReversiPos(type, sourcePiece.cellPos);

        // (-1, -1) means no mirror cell could be used.
        if (reversiPos == new Vector2Int(-1, -1))
        {
            return;
        }

        Debug.Log("リバーシ召喚成功");


        // プレハブをロード
        var handle = Addressables.LoadAssetAsync<GameObject>("pref_piece" + sourcePiece.charaID.ToString("00"));
        await handle.Task;

        // Builds hand data for this door's side from the source piece, so the copy spawns as this
        // door's piece.
        HandCardData data = new HandCardData(isMyDoor, 0, sourcePiece.charaID, sourcePiece.characterData);
        
        // コマを生成
        GameObject pieceObj = Instantiate(handle.Result.GetComponent<PieceWrapper>())
        .Initialize(data, reversiPos);

        // 名前を付ける My/En - ゲーム内ID(3桁)
        pieceObj.name = isMyDoor ? "MyPiece" + pieceID.ToString("000") : "EnPiece" + pieceID.ToString("000");

        // 通過したセルのコマにダメージウェーブ
        DamageReversi(sourcePiece.cellPos, reversiPos, type);

        //　セルにセット
        StageMng.SetObjectInCell(reversiPos, pieceObj);

        if (onHold == null)
        {
            onHold = new List<PieceData>();
        }
        onHold.Add(pieceObj.GetComponent<PieceWrapper>().data);
        pieceID++;

        // ドアを開閉
        Opener.OpenDoor();

    }

    /// <summary>
    /// リバーシスキルが発動可能な位置を調べる
    /// </summary>
    /// <param name="type"></param>
    /// <param name="sourcePos"></param>
    /// <returns></returns>
    private Vector2Int GetReversiPos(int type, Vector2Int sourcePos)
    {
        Vector2Int travel;
        switch (type)
        {
            // 縦ならx軸と反対のセルへ
            case 0:
                // Mirrors across an 8-wide board: (2, 4) becomes (5, 4).
                travel = new Vector2Int(7 - sourcePos.x, sourcePos.y);
                break;
            // 横ならy軸と反対のセルへ
            case 1:
                travel = new Vector2Int(sourcePos.x, 7 - sourcePos.y);
                break;
            default:
                // Any type other than 0 or 1 gives the sentinel, so no summon happens.
                return new Vector2Int(-1, -1);

        }

        // Fails when the mirror cell is already taken.
        if (StageMng.GetObjectInCell(travel) == null)
        {
            return travel;
        }

        return new Vector2Int(-1, -1);
    }

    /// <summary>
    /// リバーシスキルで通過したセルのコマにもれなくダメージ
    /// </summary>
    private void DamageReversi(Vector2Int posA, Vector2Int posB, int type)
    {
        // 通過するセルの数を計算
        int routes = posA.x - posB.x + (posA.y - posB.y);
        // Only one coordinate differs, so the sum is the signed distance: (2, 4) to (5, 4) gives
        // |-3| - 1 = 2 cells between them.
        routes = Mathf.Abs(routes) - 1;

        // 走らせる方向を調べてスタートのセルを決める
        Vector2Int start = type == 0 ?
            (posA.x < posB.x ? posA : posB) :
            (posA.y < posB.y ? posA : posB);

        // Walks from the lower end toward the higher one, so the example visits (3, 4) and then
        // (4, 4).
        Vector2Int direction = type == 0 ? new Vector2Int(1, 0) : new Vector2Int(0, 1);

        // Only fetched for type 0, the only branch that plays a particle.
        ParticleManager particleMng = type == 0 ? GameObject.Find("GameManagers").GetComponent<ParticleManager>() :
            null;

        for (int i = 0; i < routes; i++)
        {
            start += direction;
            GameObject target = StageMng.GetObjectInCell(start);

            //空なら飛ばす
            if (target == null)
            {
                continue;
            }

            // コマなら回復またはダメージ
            if (target.TryGetComponent<PieceWrapper>(out var piece))
            {
                // Type 0 heals each piece it passes by 30; type 1 sends a 30-damage event to each
                // passed cell through BattleObserver.
                if (type == 0)
                {
                    piece.OnHealed(30);
                    particleMng.PlayParticle_Heal(start);
                }
                else
                {
                    BattleObserver.Invoke_OnDamage(start, 30);
                }
            }
        }
    }
    #endregion

    public (bool, Vector2Int, int) GetDoorData()
    {
        // Gives the door's side, cell and remaining deck count as one tuple.
        return (isMyDoor, cellPos, remainDeck);
    }

}
