/*
 * Drives the turn loop through a reactive TurnPhase value that other code observes via
 * BattleObserver, advanced either by the phase button or automatically. A separate static
 * GamePhase gates the loop, so phase changes are acted on only while playing. When a phase other
 * than summon or attack is entered, the phase advances by itself after 1.5 seconds. Passing end
 * flips the turn and restarts at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// ターン進行管理専用クラス
/// </summary>
public class PhaseManager : MonoBehaviour
{
    /// <summary>
    /// Static, so GetGamePhase can be read without an instance; Awake resets it each time this
    /// component loads.
    /// </summary>
    private static GamePhase gamePhase;  // ゲーム進行フェーズ

    public static bool isMyTurn { get; set; }

    private BattleManager BattleMng;
    private ReactiveProperty<TurnPhase> phase;

    /// <summary>
    /// The phase property is created and handed to BattleObserver here, before Start subscribes to
    /// OnPhaseChanged; its initial value is end.
    /// </summary>
    private void Awake()
    {
        gamePhase = GamePhase.preparation;
        HandCard.myCardNumber = HandCard.enCardNumber = 0;
        // UniRx 設定
        phase = new ReactiveProperty<TurnPhase>(TurnPhase.end);
        phase.AddTo(this);  // オブジェクト消滅時、自動でリアクティブプロパティの監視を終了(購読を解除)する
        // オブザーバは TurnPhase を監視する
        BattleObserver.SetReactiveTurnPhase(phase);
    }

    void Start()
    {
        isMyTurn = true;

        // ゲームの開始ボタンイベント監視
        BattleObserver.OnGameStart
            .Subscribe(_ => { }, () =>
            {
                // Runs in the completion callback, so the game starts when the start stream
                // completes, not on each value it emits.
                OnGameStart();
            });

        // ゲーム中に検知
        BattleObserver.OnPhaseChanged
            .Where(p => gamePhase == GamePhase.playing)
            .Subscribe(phase =>
            {
                OnPhaseChanged(phase);
            });

        // ゲーム終了の検知
        BattleObserver.OnGameOver
            .Subscribe(_ =>
            {
                OnGameOver();
            });

        BattleMng = gameObject.GetComponent<BattleManager>();
    }

    // GameStartクリック時
    public void OnGameStart()
    {
        gamePhase = GamePhase.playing;
        this.phase.Value = TurnPhase.start;
    }

    // GameOver決着時
    public void OnGameOver()
    {
        gamePhase = GamePhase.result;
        this.phase.Value = TurnPhase.end;
    }

    // フェーズ進行
    public void ProceedPhase()
    {
        // From end, the turn passes to the other side and restarts at start. Any other phase steps
        // to the next enum value, so the TurnPhase order defines the phase order.
        if (this.phase.Value == TurnPhase.end)
        {
            isMyTurn = !isMyTurn;
            this.phase.Value = TurnPhase.start;
            BattleDialogManager.battleDialogManager.AddDialog("Turn Change：" + (isMyTurn ? "自分のターン" : "相手のターン"));
        }
        else this.phase.Value += 1;
    }

    public TurnPhase GetPhase()
    {
        return this.phase.Value;
    }

    public static GamePhase GetGamePhase()
    {
        return gamePhase;
    }

    // フェーズ進行
    public void OnPhaseChanged(TurnPhase p)
    {
        // プレイヤー操作が必要なフェーズ
        if (this.phase.Value == TurnPhase.summon) return;
        if (this.phase.Value == TurnPhase.attack) return;

        // フェーズボタンの自動押下
        StartCoroutine(AutoProceedPhaseCoroutine());
    }

    // 進行の自動処理
    IEnumerator AutoProceedPhaseCoroutine()
    {
        // Each auto-advance causes another phase change, so the non-interactive phases chain
        // forward 1.5 seconds apart until summon or attack is reached.
        yield return new WaitForSeconds(1.5f);

        ProceedPhase();
    }

    // フェーズ操作ボタン押下時
    public void OnPhaseButtonClicked()
    {
        // 自分のターンでない
        if (!isMyTurn) return;
        // 演出中
        if (BattleMng.IsEffectSelecting()) return;

        // The button only advances out of the two player-controlled phases; in every other phase
        // it does nothing.
        if (this.phase.Value == TurnPhase.summon)
        {
            ProceedPhase();
        }
        else if (this.phase.Value == TurnPhase.attack)
        {
            ProceedPhase();
        }
    }
}
