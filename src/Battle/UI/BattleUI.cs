/*
 * Drives the battle screen's on-screen feedback by reacting to BattleObserver event streams: it
 * looks up its widgets once in Awake, subscribes in Start, and then each event updates text
 * panels, state icons and DOTween animations. Game start and game over play a door cut-in whose
 * timed callbacks enable or disable the turn controls. Clicking a card, piece, fountain or door
 * writes a summary into the panel for that side and stores a character ID, which UpdateUI_Detail
 * later uses to fill the detail view. Effect banners and dialog pop-ups each run one at a time,
 * with a busy flag polled by WaitWhileAsync. Attack and damage events share tmpSentence, so an
 * attack event must come before its damage event.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.AddressableAssets;
using UniRx;

/// <summary>
/// Every reference below is resolved by name or child index in Awake, so the scene hierarchy must
/// keep those names and child orders.
/// </summary>
public class BattleUI : MonoBehaviour
{
    /// <summary>
    /// Each state icon has an OK child and an NG child; ShowPieceStates turns on exactly one of
    /// each pair, and HidePieceStates turns off both.
    /// </summary>
    GameObject myMoveOK;
    GameObject myMoveNG;
    GameObject myAttackOK;
    GameObject myAttackNG;
    GameObject enMoveOK;
    GameObject enMoveNG;
    GameObject enAttackOK;
    GameObject enAttackNG;

    GameObject myDetail;
    GameObject enDetail;

    GameObject excute;

    GameObject cutInDoor;
    GameObject cutInCard;
    GameObject cutInCardMy;
    GameObject cutInCardEn;

    GameObject title;

    RectTransform rectEffectInfo;
    RectTransform rectSelectInfo;
    RectTransform rectDialog;
    RectTransform rectLeftBG;
    RectTransform rectRightBG;
    CanvasGroup groupPhase;
    CanvasGroup groupMyDetail;
    CanvasGroup groupEnDetail;
    CanvasGroup groupInfo;

    TextMeshProUGUI tmproTurn;
    TextMeshProUGUI tmproPhase;
    TextMeshProUGUI tmproMyObjInfo;
    TextMeshProUGUI tmproEnObjInfo;
    TextMeshProUGUI tmproMessage;
    TextMeshProUGUI tmproEffectInfo;
    TextMeshProUGUI tmproSelectInfo;
    TextMeshProUGUI tmproDialog;
    TextMeshProUGUI tmproMyDetail;
    TextMeshProUGUI tmproEnDetail;

    Image myImage;
    Image enImage;

    Button buttonPhase;

    /// <summary>
    /// Busy flags that make effect banners and dialog pop-ups queue rather than overlap; async
    /// callers poll them through WaitWhileAsync.
    /// </summary>
    bool isEffectInfoPlaying;
    bool isDialogPlaying;
    /// <summary>
    /// Character IDs from the last card or piece clicked on each side; -1 means none yet, and
    /// UpdateUI_Detail then shows the default image.
    /// </summary>
    int tmpMyCharaID;
    int tmpEnCharaID;
    /// <summary>
    /// Attack text built by OnAttack and finished, shown and cleared by OnDamage.
    /// </summary>
    string tmpSentence;

    private void Awake()
    {
        // Group_Info children are read by index: 0 and 1 are the left and right backgrounds, 2 is
        // the message text, 3 and 4 are the own and enemy info texts.
        Transform canvasTrans = GameObject.Find("Canvas").transform;
        Transform groupInfoTrans = canvasTrans.Find("Group_Info");
        rectLeftBG = groupInfoTrans.GetChild(0).gameObject.GetComponent<RectTransform>();
        rectRightBG = groupInfoTrans.GetChild(1).gameObject.GetComponent<RectTransform>();
        Transform iconMyMove = groupInfoTrans.Find("Icon_MyMove");
        Transform iconEnMove = groupInfoTrans.Find("Icon_EnMove");
        Transform iconMyAttack = groupInfoTrans.Find("Icon_MyAttack");
        Transform iconEnAttack = groupInfoTrans.Find("Icon_EnAttack");
        myMoveOK = iconMyMove.GetChild(0).gameObject;
        myMoveNG = iconMyMove.GetChild(1).gameObject;
        enMoveOK = iconEnMove.GetChild(0).gameObject;
        enMoveNG = iconEnMove.GetChild(1).gameObject;
        myAttackOK = iconMyAttack.GetChild(0).gameObject;
        myAttackNG = iconMyAttack.GetChild(1).gameObject;
        enAttackOK = iconEnAttack.GetChild(0).gameObject;
        enAttackNG = iconEnAttack.GetChild(1).gameObject;

        myDetail = canvasTrans.Find("Button_MyDetail").gameObject;
        enDetail = canvasTrans.Find("Button_EnDetail").gameObject;
        excute = canvasTrans.Find("Button_Excute").gameObject;

        // Hides both sides' state icons and detail buttons, so nothing appears until something is
        // clicked.
        HidePieceStates(true);
        HidePieceStates(false);
        excute.SetActive(false);

        groupInfo = groupInfoTrans.gameObject.GetComponent<CanvasGroup>();

        groupPhase = canvasTrans.Find("Group_Phase").GetComponent<CanvasGroup>();
        // Zero-duration fades hide the phase and detail groups at load; the phase group also stops
        // taking clicks until OnGameStartCallBack turns them back on.
        groupPhase.DOFade(0, 0);
        groupPhase.blocksRaycasts = false;

        groupMyDetail = canvasTrans.Find("Group_MyDetail").GetComponent<CanvasGroup>();
        groupMyDetail.DOFade(0, 0);
        groupEnDetail = canvasTrans.Find("Group_EnDetail").GetComponent<CanvasGroup>();
        groupEnDetail.DOFade(0, 0);

        GameObject buttonPhaseObj = GameObject.Find("Button_Phase");
        buttonPhase = buttonPhaseObj.GetComponent<Button>();

        tmproTurn = GameObject.Find("Text_Turn").GetComponent<TextMeshProUGUI>();
        tmproTurn.text = "";
        tmproPhase = buttonPhaseObj.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>();
        tmproPhase.text = "";

        tmproMessage = groupInfoTrans.GetChild(2).gameObject.GetComponent<TextMeshProUGUI>();
        tmproMessage.text = "泉を配置してください";
        tmproMyObjInfo = groupInfoTrans.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>();
        tmproMyObjInfo.text = "";
        tmproEnObjInfo = groupInfoTrans.GetChild(4).gameObject.GetComponent<TextMeshProUGUI>();
        tmproEnObjInfo.text = "";

        rectEffectInfo = canvasTrans.Find("Group_EffectInfo").GetComponent<RectTransform>();
        rectSelectInfo = canvasTrans.Find("Group_SelectInfo").GetComponent<RectTransform>();
        rectDialog = canvasTrans.Find("Group_Dialog").GetComponent<RectTransform>();
        tmproEffectInfo = GameObject.Find("Text_EffectInfo").GetComponent<TextMeshProUGUI>();
        tmproSelectInfo = GameObject.Find("Text_SelectInfo").GetComponent<TextMeshProUGUI>();
        tmproDialog = GameObject.Find("Text_Dialog").GetComponent<TextMeshProUGUI>();
        tmproMyDetail = GameObject.Find("Text_MyDetail").GetComponent<TextMeshProUGUI>();
        tmproEnDetail = GameObject.Find("Text_EnDetail").GetComponent<TextMeshProUGUI>();

        myImage = GameObject.Find("Image_MyDetail").GetComponent<Image>();
        enImage = GameObject.Find("Image_EnDetail").GetComponent<Image>();

        // GameObject.Find only returns active objects, so the cut-in door must be active in the
        // scene and is deactivated only after it has been found.
        cutInDoor = GameObject.Find("CutIn_Door");
        cutInDoor.SetActive(false);
        cutInCard = GameObject.Find("CutIn_Card");
        cutInCardMy = cutInCard.transform.GetChild(0).gameObject;
        cutInCardEn = cutInCard.transform.GetChild(1).gameObject;

        title = GameObject.Find("Button_Title");
        title.SetActive(false);

        // isDialogPlaying is not set here and starts at the bool default of false.
        isEffectInfoPlaying = false;
        tmpMyCharaID = -1;
        tmpEnCharaID = -1;
    }

    private void Start()
    {
        // OnGameStart runs from the completion handler, not on each value, so the intro plays once
        // when that stream completes.
        BattleObserver.OnGameStart.Subscribe(unit => { }, () => { OnGameStart(); });
        // Phase changes are ignored unless PhaseManager reports the playing state, so phase events
        // sent before or after play do not touch the turn display.
        BattleObserver.OnPhaseChanged.Where(p=> PhaseManager.GetGamePhase()==GamePhase.playing).Subscribe(phase => { OnPhaseChanged(phase); });
        BattleObserver.OnGameOver.Subscribe(t => { OnGameOver(t.isHuman, t.obj); });

        BattleObserver.OnCardClicked.Subscribe(handCard => { OnCardClicked(handCard); });
        BattleObserver.OnPieceClicked.Subscribe(piece => { OnPieceClicked(piece); });
        BattleObserver.OnCellClicked.Subscribe(pos => { OnCellClicked(); });
        BattleObserver.OnFounClicked.Subscribe(foun => { OnFounClicked(foun); });
        BattleObserver.OnDoorClicked.Subscribe(t => { OnDoorClicked(t.isHuman, t.result); });

        BattleObserver.OnSummonSuccess.Subscribe(piece => { OnSummonSuccess(piece); });

        BattleObserver.OnAttack.Subscribe(piece => { OnAttack(piece); });
        BattleObserver.OnAttacked.Subscribe(_ => { OnAttacked(); });
        // The damage event carries only a cell position; StageManager on the GameManagers object
        // is looked up on every event to turn it into a display name.
        BattleObserver.OnDamage.Subscribe(t => { OnDamage(GameObject.Find("GameManagers").GetComponent<StageManager>().GetObjectInCellStr(t.pos), t.amount); });
        BattleObserver.OnBroken.Subscribe(piece => { OnBroken(piece); });

        BattleObserver.OnEffectSelect.Subscribe(_ => { OnEffectSelect(); });
        BattleObserver.OnEffectSelected.Subscribe(_ => { OnEffectSelected(); });
        BattleObserver.OnEffectActivate.Subscribe(effects => { OnEffectActivate(effects); });
    }

    /// <summary>
    /// Intro timeline: at 0.1s the door slides in and the info group fades out, at 1.6s the door
    /// leaves, at 1.9s the phase group fades in, and at 2.1s OnGameStartCallBack starts the first
    /// turn.
    /// </summary>
    public void OnGameStart()
    {
        cutInDoor.SetActive(true);
        groupPhase.gameObject.SetActive(false);

        Sequence cutInSequence = DOTween.Sequence();
        cutInSequence.Insert(0.1f, cutInDoor.transform.DOMove(new Vector3(3.5f, 4.5f, -2.3f), 0.5f).SetEase(Ease.OutExpo));
        cutInSequence.Insert(0.1f, groupInfo.DOFade(0, 0.2f));
        cutInSequence.Insert(1.6f, cutInDoor.transform.DOMove(new Vector3(3.5f, 8, -4.3f), 0.5f).SetEase(Ease.InExpo));
        cutInSequence.Insert(1.9f, groupPhase.DOFade(1, 0.2f));
        cutInSequence.InsertCallback(2.1f,()=> { OnGameStartCallBack(); });
        cutInSequence.Play();
    }

    void OnGameStartCallBack()
    {
        UpdateUI_Phase(TurnPhase.start);

        // The cut-in particle child is destroyed, not hidden, so later uses of the door run
        // without it.
        Destroy(cutInDoor.transform.Find("Particle_CutIn").gameObject);
        cutInDoor.SetActive(false);
        // Alpha is set to 0 first, so the info group always fades in from fully hidden whatever
        // its current value is.
        groupInfo.DOFade(0, 0);
        groupInfo.DOFade(1, 0.2f);
        groupPhase.gameObject.SetActive(true);
        groupPhase.blocksRaycasts = true;
        excute.SetActive(true);

        BattleDialogManager.battleDialogManager.AddDialog("ゲーム開始！");
        // Called directly, not through the observer, so the summon phase UI is shown even though
        // no phase event arrives here.
        OnPhaseChanged(TurnPhase.summon);
    }

    public void OnPhaseChanged(TurnPhase phase)
    {
        UpdateUI_Phase(phase);
        SetAblePhaseButton(phase);

        if (phase == TurnPhase.end)
        {
            OnEndPhase();
        }
    }

    /// <summary>
    /// Outside the player's own turn the button is always disabled and blank; on the player's turn
    /// only the start and end phases disable it.
    /// </summary>
    private void SetAblePhaseButton(TurnPhase phase)
    {
        if (!PhaseManager.isMyTurn)
        {
            buttonPhase.interactable = false;
            tmproPhase.text = "";
            return;
        }

        if (phase == TurnPhase.start || phase == TurnPhase.end)
        {
            buttonPhase.interactable = false;
            tmproPhase.text = "";
        }
        else
        {
            buttonPhase.interactable = true;
            tmproPhase.text = "次へ";
        }
    }

    /// <summary>
    /// Enables or disables the phase button whatever the phase, for effect selection, which must
    /// block advancing until a target is chosen.
    /// </summary>
    private void SetAblePhaseButton(bool isAble)
    {
        if (isAble)
        {
            buttonPhase.interactable = true;
            tmproPhase.text = "次へ";
        }
        else
        {
            buttonPhase.interactable = false;
            tmproPhase.text = "";
        }
    }

    /// <summary>
    /// Shows the face of the side that is taking over: on the player's turn the enemy face is shown
    /// and the card leaves to x = 0, otherwise the own face is shown and it leaves to x = 7.
    /// </summary>
    private void OnEndPhase()
    {
        float moveX = PhaseManager.isMyTurn ? 0 : 7;

        cutInCardMy.SetActive(!PhaseManager.isMyTurn);
        cutInCardEn.SetActive(PhaseManager.isMyTurn);

        var cardSequence = DOTween.Sequence();
        // Timeline: the card tilts to 60 degrees instantly, slides to x = 3.5 over 0.5s, flips a
        // further 180 degrees about its local axis at 1.4s, and slides out at 2.5s.
        cardSequence.Insert(0, cutInCard.transform.DOLocalRotate(new Vector3(60,0,0), 0));
        cardSequence.Insert(0, cutInCard.transform.DOMoveX(3.5f, 0.5f).SetEase(Ease.OutCubic));
        cardSequence.Insert(1.4f, cutInCard.transform.DOLocalRotate(new Vector3(-180, 0, 0), 0.2f, RotateMode.LocalAxisAdd));
        cardSequence.Insert(2.5f, cutInCard.transform.DOMoveX(moveX, 0.5f).SetEase(Ease.InCubic));
    }

    /// <summary>
    /// Only the player's own cards fill the info panel; for an enemy card only its ID is stored for
    /// the detail view.
    /// </summary>
    public void OnCardClicked(HandCardData handCard)
    {
        if (handCard.isMyCard)
        {
            tmproMyObjInfo.text = "<size=90%>自分の手札\n<size=100%>" + handCard.characterData.name +
                                  "<size=30%>\n \n<size=100%>ＨＰ　　";
            
            // Values of 100 or less get an invisible leading 0 (alpha 00), so 80 takes the width
            // of three digits like 150 does and the columns stay aligned.
            tmproMyObjInfo.text +=
                handCard.characterData.hp > 100 ? $"{handCard.characterData.hp}" : $"<alpha=#00>0<alpha=#FF>{handCard.characterData.hp}";

            tmproMyObjInfo.text += "\n攻撃力　";
            tmproMyObjInfo.text +=
                handCard.characterData.power > 100 ? $"{handCard.characterData.power}" : $"<alpha=#00>0<alpha=#FF>{handCard.characterData.power}";

            tmproMyObjInfo.text += $"\n\nコスト　{handCard.characterData.cost}";
        }
        
        // Hiding clears the state icons, because a hand card has no move or attack state; the own
        // detail button is then turned back on.
        HidePieceStates(handCard.isMyCard);
        if (handCard.isMyCard)
        {
            myDetail.SetActive(true);
            tmpMyCharaID = handCard.charaID;
        }
        else
        {
            tmpEnCharaID = handCard.charaID;
        }
    }

    /// <summary>
    /// Clicking an empty cell clears both info panels and both sides' state icons, but keeps the
    /// stored IDs.
    /// </summary>
    public void OnCellClicked()
    {
        tmproMyObjInfo.text = "";
        tmproEnObjInfo.text = "";
        HidePieceStates(true);
        HidePieceStates(false);
    }

    public void OnPieceClicked(PieceData piece)
    {
        TextMeshProUGUI targetText = piece.isMyPiece ? tmproMyObjInfo : tmproEnObjInfo;
        targetText.text = piece.isMyPiece ? "<size=90%>自分の駒" + "\n" : "<size=90%>相手の駒\n";
        targetText.text += "<size=100%>" + piece.name +
                           "<size=30%>\n \n<size=100%>ＨＰ　　";

        targetText.text += piece.HP > 100 ? $"{piece.HP}" : $"<alpha=#00>0<alpha=#FF>{piece.HP}";

        targetText.text += "\n攻撃力　";
        targetText.text += piece.power > 100 ? $"{piece.power}" : $"<alpha=#00>0<alpha=#FF>{piece.power}";

        // Unlike cards, pieces show their move and attack icons and turn on the detail button for
        // their side.
        ShowPieceStates(piece.isMyPiece, piece.isMovable, piece.isAttackable);

        if (piece.isMyPiece)
        {
            tmpMyCharaID = piece.charaID;
        }
        else
        {
            tmpEnCharaID = piece.charaID;
        }
    }

    public void OnFounClicked(FountainData data)
    {
        TextMeshProUGUI targetText = data.isMyFoun ? tmproMyObjInfo : tmproEnObjInfo;
        targetText.text = data.isMyFoun ? "自分の泉" : "相手の泉";
        // Shows current energy against vessel as "energy / vessel".
        targetText.text += $"\n\nＨＰ　　{data.HP}\nエネルギー　{data.energy} / {data.vessel}\n";
        HidePieceStates(data.isMyFoun);
    }

    public void OnDoorClicked(bool isMyDoor, int remainDeck)
    {
        TextMeshProUGUI targetText = isMyDoor ? tmproMyObjInfo : tmproEnObjInfo;
        targetText.text = isMyDoor ? "自分の扉" : "相手の扉";
        targetText.text += $"\n\n枚数　　{remainDeck}";
        HidePieceStates(isMyDoor);

        // Outside the playing state, for example during setup, door clicks also disable the phase
        // button.
        if (PhaseManager.GetGamePhase() != GamePhase.playing)
        {
            buttonPhase.interactable = false;
            tmproPhase.text = "";
        }
    }

    void OnEffectSelect()
    {
        SetAblePhaseButton(false);
        ShowEffectSelectInfo();
    }

    void OnEffectSelected()
    {
        SetAblePhaseButton(true);
        HideEffectSelectInfo();
    }

    /// <summary>
    /// Runs without being awaited by the observer, so a second effect event waits here while the
    /// first batch is still showing.
    /// </summary>
    private async Task OnEffectActivate(EffectContent[] effects)
    {
        if (isEffectInfoPlaying)
        {
            // isEffectInfoPlayingがfalseになるまで待つ
            await WaitWhileAsync(() => isEffectInfoPlaying);
        }

        isEffectInfoPlaying = true;

        for (int i = 0; i < effects.Length; i++)
        {
            // Null entries are skipped with no banner and no 3 second delay.
            if (effects[i] == null)
            {
                continue;
            }

            string myOrCom = effects[i].sourcePiece.isMyPiece ? "自分" : "相手";
            string str = myOrCom + " の " + effects[i].sourcePiece.name + " の効果発動！\n"
                + EffectDictionary.GetEffectSentence(effects[i].sourcePiece.charaID, effects[i].effectID);

            BattleDialogManager.battleDialogManager.AddDialog(str);
            tmproEffectInfo.text = str;

            //3秒表示
            Sequence sequence = DOTween.Sequence();
            // Banner timing adds up to 3 seconds: 0.4s up, 2.2s hold and 0.4s down, which matches
            // the Task.Delay below, so the next effect starts only after the banner has gone.
            sequence.Append(rectEffectInfo.DOAnchorPosY(-345, 0.4f).SetEase(Ease.OutCubic)).AppendInterval(2.2f)
                .Append(rectEffectInfo.DOAnchorPosY(-600, 0.4f).SetEase(Ease.InCubic));

            await Task.Delay(3000);
        }
        // Cleared only after the whole array has been shown, so OnGameOver waits until every
        // queued effect has finished.
        isEffectInfoPlaying = false;
    }

    void OnSummonSuccess(PieceData piece)
    {
        string str = piece.isMyPiece? "自分" : "相手";
        str +=  " は " + piece.name + " を召喚！";

        UpdateUI_Dialog(str);
        BattleDialogManager.battleDialogManager.AddDialog(str);
    }

    /// <summary>
    /// Only stores the opening of the attack sentence; nothing is shown until the matching damage
    /// event arrives.
    /// </summary>
    void OnAttack(PieceData piece)
    {
        string str = piece.isMyPiece ? "自分" : "相手";
        tmpSentence = str + " の " + piece.name + " の攻撃！\n";
    }

    void OnAttacked()
    {
        UpdateUI_Message("攻撃完了");
    }

    void OnDamage(string targetStr, int amount)
    {
        // A target whose name ends with the door suffix is shown as taking 1 damage whatever the
        // amount; for example, amount 5 on a door is shown as 1.
        int damage = targetStr.EndsWith(" の 扉") ? 1 : amount;
        tmpSentence += targetStr + $" に {damage}ダメージ";
        UpdateUI_Dialog(tmpSentence);
        BattleDialogManager.battleDialogManager.AddDialog(tmpSentence);
        // Cleared, so a damage event that has no attack event before it shows only the target
        // part.
        tmpSentence = "";
    }

    void OnBroken(PieceData piece)
    {
        string myOrCom = piece.isMyPiece ? "自分" : "相手";
        string str = myOrCom + " の " + piece.name + " が破壊された！";

        UpdateUI_Dialog(str);
        BattleDialogManager.battleDialogManager.AddDialog(str);
    }

    /// <summary>
    /// Waits for running effect banners first, so the game over text does not get replaced by an
    /// effect banner.
    /// </summary>
    async Task OnGameOver(bool isMine, GameObject obj)
    {

        if (isEffectInfoPlaying)
        {
            // isEffectInfoPlayingがfalseになるまで待つ
            await WaitWhileAsync(() => isEffectInfoPlaying);
        }

        // Maps the losing object's name to a reason; any other name gives an empty reason.
        string str = obj.name switch
        {
            "MyFountain" => "自分の泉 の HPが0になりました",
            "ComFountain" => "相手の泉 の HPが0になりました",
            "MyDoor" => "自分の扉 が デッキアウトしました",
            "ComDoor" => "相手の扉 が デッキアウトしました",
            _ => "",
        };

        tmproEffectInfo.text = str;

        cutInDoor.SetActive(true);
        groupPhase.gameObject.SetActive(false);

        Transform transCutInText = cutInDoor.transform.Find("Text_CutIn");
        // The text is chosen from the side whose object ended the game: isMine true shows a loss,
        // false a win.
        transCutInText.gameObject.GetComponent<TextMeshPro>().text = isMine ? "YOU LOSE..." : "YOU WIN!!";

        // Timeline: at 0.7s the door slides in and the info group fades, at 1.2s its halves close,
        // at 2.2s it leaves toward a lose or win position with matching easing, and at 2.7s the
        // title button appears.
        var cutInSequence = DOTween.Sequence();
        cutInSequence.Insert(0.7f, cutInDoor.transform.DOMove(new Vector3(3.5f, 4.5f, -2.3f), 0.5f).SetEase(Ease.OutExpo));
        cutInSequence.Insert(0.7f, groupInfo.DOFade(0, 0.2f));
        cutInSequence.InsertCallback(1.2f, () => { CloseDoor(transCutInText); });
        cutInSequence.Insert(2.2f, cutInDoor.transform.DOMove(isMine ? new Vector3(3.5f, 0.05f, -10f) : new Vector3(3.5f, 7f, 20f), 0.5f).SetEase(isMine ? Ease.InExpo : Ease.OutExpo));
        cutInSequence.InsertCallback(2.7f, () => { OnGameOverCallBack(); });
        cutInSequence.Play();

        // Logged at once, before the animation finishes.
        BattleDialogManager.battleDialogManager.AddDialog((isMine ? "YOU LOSE..." : "YOU WIN!!" ) +"\n"+ str);
    }

    /// <summary>
    /// Slides the effect banner, already holding the game over reason, into view and leaves it
    /// there; hides the execute button and shows the title button.
    /// </summary>
    void OnGameOverCallBack()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, rectEffectInfo.DOAnchorPosY(-345, 0.4f).SetEase(Ease.OutCubic));

        excute.SetActive(false);
        title.SetActive(true);

    }

    void CloseDoor(Transform transCutInText)
    {
        // The cut-in text is moved under the Spot_CutIn object before the door halves animate.
        transCutInText.SetParent(GameObject.Find("Spot_CutIn").GetComponent<RectTransform>());

        Transform axisLeft = cutInDoor.transform.Find("軸左");
        Transform axisRight = cutInDoor.transform.Find("軸右");

        var sequence = DOTween.Sequence();
        // Both hinge pivots rotate back to zero and move toward each other by 0.7 in opposite
        // directions over 0.4s, which closes the door.
        sequence.Insert(0, axisLeft.DOLocalRotate(new Vector3(0, 0, 0), 0.4f));
        sequence.Insert(0, axisRight.DOLocalRotate(new Vector3(0, 0, 0), 0.4f));
        sequence.Insert(0, axisLeft.DOLocalMoveX(0.7f, 0.4f));
        sequence.Insert(0, axisRight.DOLocalMoveX(-0.7f, 0.4f));
    }

    public void UpdateUI_Message(string message)
    {
        tmproMessage.text = message;
    }

    /// <summary>
    /// Called without await, so pop-ups queue through isDialogPlaying; each one slides in at 0s and
    /// out at 1s over 0.2s, which ends at 1.2s, matching the delay.
    /// </summary>
    async Task UpdateUI_Dialog(string str)
    {
        if (isDialogPlaying)
        {
            // isDialogPlayingがfalseになるまで待つ
            await WaitWhileAsync(() => isDialogPlaying);
        }

        isDialogPlaying = true;

        tmproDialog.text = str;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, rectDialog.DOAnchorPosY(400, 0.2f).SetEase(Ease.OutCubic));
        sequence.Insert(1, rectDialog.DOAnchorPosY(570, 0.2f).SetEase(Ease.InCubic));

        await Task.Delay(1200);

        isDialogPlaying = false;
    }

    public void UpdateUI_Detail(bool isMine, bool isOpening)
    {
        // The player's detail enlarges the right background and the enemy's the left; opening
        // scales it to 1.7 by 4.8 and closing returns it to 1.
        RectTransform rectTransBG = isMine ? rectRightBG : rectLeftBG;
        Vector3 scale = isOpening ? new Vector3(1.7f, 4.8f, 1f) : new Vector3(1f, 1f, 1f);
        rectTransBG.DOScale(scale, 0.3f).SetEase(Ease.OutExpo);

        CanvasGroup targetGroup = isMine ? groupMyDetail : groupEnDetail;
        float endValue = isOpening ? 1f : 0f;
        Ease ease = isOpening ? Ease.InExpo : Ease.OutExpo;
        targetGroup.DOFade(endValue,0.3f).SetEase(ease);
        if (!isMine)
        {
            // The enemy detail fades the phase group in the opposite direction, hiding it while
            // that detail is open.
            groupPhase.DOFade(isOpening ? 0f : 1f, 0.3f);
        }

        TextMeshProUGUI text = isMine ? tmproMyDetail : tmproEnDetail;
        Image image = isMine ? myImage : enImage;
        int id = isMine ? tmpMyCharaID : tmpEnCharaID;
        if (id >= 0)
        {
            string str0 = EffectDictionary.GetEffectSentence(id, 0);
            string str1 = EffectDictionary.GetEffectSentence(id, 1);
            // A second sentence that starts with the ※ mark is dropped, so only the first effect
            // is listed.
            str1 = str1.StartsWith("※") ? "" : str1;
            text.text = str0 + "\n" + str1;
            DetailImageAsync(image, id);
        }
        else
        {
            // With no stored ID, which is the -1 set in Awake, the text is cleared and the sprite
            // at address "cardT0" is shown.
            text.text = "";
            DetailImageAsync(image, "cardT0");
        }
    }

    /// <summary>
    /// Builds the address with at least two digits: ID 7 gives "card07", ID 12 gives "card12", and
    /// ID 123 gives "card123".
    /// </summary>
    async Task DetailImageAsync(Image targetImage, int targetID)
    {
        string str = "card" + targetID.ToString("00");
        var handle = Addressables.LoadAssetAsync<Sprite>(str);
        await handle.Task;
        targetImage.sprite = handle.Result;
    }

    async Task DetailImageAsync(Image targetImage, string address)
    {
        var handle = Addressables.LoadAssetAsync<Sprite>(address);
        await handle.Task;
        targetImage.sprite = handle.Result;
    }

    private void UpdateUI_Phase(TurnPhase phase)
    {
        tmproTurn.text = PhaseManager.isMyTurn ? "自分のターン\n" : "相手のターン\n";
        // Unknown phases fall back to the enum name, so new TurnPhase values still show something.
        tmproTurn.text += phase switch
        {
            TurnPhase.start => "開始",
            TurnPhase.summon => "召喚",
            TurnPhase.attack => "攻撃",
            TurnPhase.end => "終了",
            _ => $"{phase}"
        };
        tmproTurn.text += "フェーズ";
    }

    /// <summary>
    /// Closes both detail views; each call also loads that side's image again from its stored ID.
    /// </summary>
    public void HideDetails()
    {
        UpdateUI_Detail(true, false);
        UpdateUI_Detail(false, false);
    }

    private void ShowPieceStates(bool isMine, bool isMovable, bool isAttackable)
    {

        if (isMine)
        {
            myMoveOK.SetActive(isMovable);
            myMoveNG.SetActive(!isMovable);
            myAttackOK.SetActive(isAttackable);
            myAttackNG.SetActive(!isAttackable);
            myDetail.SetActive(true);
        }
        else
        {
            enMoveOK.SetActive(isMovable);
            enMoveNG.SetActive(!isMovable);
            enAttackOK.SetActive(isAttackable);
            enAttackNG.SetActive(!isAttackable);
            enDetail.SetActive(true);
        }
    }

    private void HidePieceStates(bool isMine)
    {
        if (isMine)
        {
            myMoveOK.SetActive(false);
            myMoveNG.SetActive(false);
            myAttackOK.SetActive(false);
            myAttackNG.SetActive(false);
            myDetail.SetActive(false);
        }
        else
        {
            enMoveOK.SetActive(false);
            enMoveNG.SetActive(false);
            enAttackOK.SetActive(false);
            enAttackNG.SetActive(false);
            enDetail.SetActive(false);
        }
    }

    /// <summary>
    /// The prompt text comes from EffectManager, so it must already describe the current selection
    /// before OnEffectSelect fires.
    /// </summary>
    private void ShowEffectSelectInfo()
    {
        //イベント内容を見せる
        tmproSelectInfo.text = EffectManager.GetEffectSelectStr();

        //モニタの枠と吹き出しが上に上がってくる
        rectSelectInfo.DOAnchorPosY(-345, 0.4f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Returns to the same -600 hidden position used by the effect banner.
    /// </summary>
    private void HideEffectSelectInfo()
    {
        //モニタの枠と吹き出しが下に下がる
        rectSelectInfo.DOAnchorPosY(-600, 0.4f).SetEase(Ease.InCubic);
    }

    /// <summary>
    /// Returns at once if the predicate is already false; otherwise it checks again every 50 ms, so
    /// a waiter can resume up to about 50 ms after the flag clears.
    /// </summary>
    private async Task WaitWhileAsync(System.Func<bool> predicate)
    {
        while (predicate())
        {
            // 条件がtrueの間、50ミリ秒ごとにチェックを続ける
            await Task.Delay(50);
        }
    }

}
