/*
 * Acts as a static battle-wide event hub built on UniRx: each event is a private Subject exposed
 * only as an IObservable, so other code can subscribe but can only publish through the matching
 * Invoke_ method. Initalize must run before any Invoke_ call or subscription, because until then
 * every subject field is null. OnNext delivers synchronously, so each Invoke_ call returns only
 * after all current subscribers have handled the value. The turn phase stream is the exception: it
 * is not created here but is supplied from outside through SetReactiveTurnPhase.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;

public static class BattleObserver
{
    private static Subject<Unit> onGameStart;
    public static IObservable<Unit> OnGameStart => onGameStart;

    /// <summary>
    /// Carries the chosen hand card together with the board cell it targets.
    /// </summary>
    private static Subject<(HandCardData handCard, Vector2Int cellPos)> onSummon;
    public static IObservable<(HandCardData handCard, Vector2Int cellPos)> OnSummon => onSummon;

    private static Subject<PieceData> onSummonSuccess;
    public static IObservable<PieceData> OnSummonSuccess => onSummonSuccess;

    private static Subject<PieceData> onMove;
    public static IObservable<PieceData> OnMove => onMove;

    private static Subject<PieceData> onAttack;
    public static IObservable<PieceData> OnAttack => onAttack;

    private static Subject<PieceData> onAttacked;
    public static IObservable<PieceData> OnAttacked => onAttacked;

    /// <summary>
    /// Carries the cell position of the damage and the damage amount.
    /// </summary>
    private static Subject<(Vector2Int pos, int amount)> onDamage;
    public static IObservable<(Vector2Int pos, int amount)> OnDamage => onDamage;

    private static Subject<PieceData> onBroken;
    public static IObservable<PieceData> OnBroken => onBroken;

    /// <summary>
    /// Not created in Initalize; null until SetReactiveTurnPhase supplies it. Because it is a
    /// ReactiveProperty, a new subscriber gets the current phase at once, not only later changes.
    /// </summary>
    private static ReactiveProperty<TurnPhase> onPhaseChange;
    public static IObservable<TurnPhase> OnPhaseChanged => onPhaseChange;

    /// <summary>
    /// The flag holds whatever boolean Invoke_OnGameOver receives as isMine.
    /// </summary>
    private static Subject<(bool isHuman, GameObject obj)> onGameOver;
    public static IObservable<(bool isHuman, GameObject obj)> OnGameOver => onGameOver;

    /// <summary>
    /// The timing is a free-form string, so publishers and subscribers must agree on its exact
    /// values.
    /// </summary>
    private static Subject<(string timing, PieceData actPiece)> onEffectCheck;
    public static IObservable<(string timing, PieceData actPiece)> OnEffectCheck => onEffectCheck;

    private static Subject<List<EffectContent>> onEffectSelect;
    public static IObservable<List<EffectContent>> OnEffectSelect => onEffectSelect;

    private static Subject<EffectContent> onEffectSelected;
    public static IObservable<EffectContent> OnEffectSelected => onEffectSelected;

    private static Subject<EffectContent[]> onEffectActivate;
    public static IObservable<EffectContent[]> OnEffectActivate => onEffectActivate;

    private static Subject<HandCardData> onCardClicked;
    public static IObservable<HandCardData> OnCardClicked => onCardClicked;

    private static Subject<Vector2Int> onCellClicked;
    public static IObservable<Vector2Int> OnCellClicked => onCellClicked;

    private static Subject<PieceData> onPieceClicked;
    public static IObservable<PieceData> OnPieceClicked => onPieceClicked;

    private static Subject<FountainData> onFounClicked;
    public static IObservable<FountainData> OnFounClicked => onFounClicked;

    private static Subject<(bool isHuman, Vector2Int pos, int result)> onDoorClicked;
    public static IObservable<(bool isHuman, Vector2Int pos, int result)> OnDoorClicked => onDoorClicked;

    private static Subject<string> onExcuteButtonClicked;
    public static IObservable<string> OnExcuteButtonClicked => onExcuteButtonClicked;

    private static Subject<bool> onDetailButtonClicked;
    public static IObservable<bool> OnDetailButtonClicked => onDetailButtonClicked;

    private static Subject<string> onResetState;
    public static IObservable<string> OnResetState => onResetState;

    /// <summary>
    /// Creates a fresh subject for every event except the turn phase. Calling this again replaces
    /// the subjects, so observers subscribed to the earlier instances stop receiving anything
    /// published afterwards.
    /// </summary>
    public static void Initalize(GameObject Mng)
    {
        onGameStart = new Subject<Unit>();
        onSummon = new Subject<(HandCardData, Vector2Int)>();
        onSummonSuccess = new Subject<PieceData>();
        onMove = new Subject<PieceData>();
        onAttack = new Subject<PieceData>();
        onAttacked = new Subject<PieceData>();
        onDamage = new Subject<(Vector2Int, int)>();
        onBroken = new Subject<PieceData>();
        onGameOver = new Subject<(bool isHuman, GameObject obj)>();

        onEffectCheck = new Subject<(string timing, PieceData actPiece)>();
        onEffectSelect = new Subject<List<EffectContent>>();
        onEffectSelected = new Subject<EffectContent>();
        onEffectActivate = new Subject<EffectContent[]>();

        onCardClicked = new Subject<HandCardData>();
        onCellClicked = new Subject<Vector2Int>();
        onPieceClicked = new Subject<PieceData>();
        onFounClicked = new Subject<FountainData>();
        onDoorClicked = new Subject<(bool isHuman, Vector2Int pos, int result)>();

        onExcuteButtonClicked = new Subject<string>();
        onDetailButtonClicked = new Subject<bool>();
        onResetState = new Subject<string>();

        // AddTo ties each subject's disposal to the lifetime of the given GameObject, so the
        // subjects are disposed when that object is destroyed.
        onGameStart.AddTo(Mng);
        onSummon.AddTo(Mng);
        onSummonSuccess.AddTo(Mng);
        onMove.AddTo(Mng);
        onAttack.AddTo(Mng);
        onAttacked.AddTo(Mng);
        onDamage.AddTo(Mng);
        onBroken.AddTo(Mng);
        onGameOver.AddTo(Mng);

        onEffectCheck.AddTo(Mng);
        onEffectSelect.AddTo(Mng);
        onEffectSelected.AddTo(Mng);
        onEffectActivate.AddTo(Mng);

        onCardClicked.AddTo(Mng);
        onCellClicked.AddTo(Mng);
        onPieceClicked.AddTo(Mng);
        onFounClicked.AddTo(Mng);
        onDoorClicked.AddTo(Mng);

        onExcuteButtonClicked.AddTo(Mng);
        onDetailButtonClicked.AddTo(Mng);
        onResetState.AddTo(Mng);
    }

    /// <summary>
    /// Stores the caller's property as is. The phase stream's values and lifetime stay with the
    /// caller, which is why it is not passed to AddTo in Initalize.
    /// </summary>
    public static void SetReactiveTurnPhase(ReactiveProperty<TurnPhase> phaseChange)
    {
        onPhaseChange = phaseChange;
    }

    /// <summary>
    /// Signals game start by completing the stream rather than sending a value. Subscribers must
    /// react in their completion handler, and after the first call the subject is finished for
    /// good.
    /// </summary>
    public static void Invoke_OnGameStart()
    {
        onGameStart.OnCompleted();
    }

    public static void Invoke_OnSummon(HandCardData handcard, Vector2Int cellPos)
    {
        onSummon.OnNext((handcard, cellPos));
    }

    public static void Invoke_OnMove(PieceData piece)
    {
        onMove.OnNext(piece);
    }

    public static void Invoke_OnAttack(PieceData piece)
    {
        onAttack.OnNext(piece);
    }

    public static void Invoke_OnAttacked(PieceData piece)
    {
        onAttacked.OnNext(piece);
    }

    public static void Invoke_OnDamage(Vector2Int cellPos, int amount)
    {
        onDamage.OnNext((cellPos, amount));
    }

    public static void Invoke_OnBroken(PieceData piece)
    {
        onBroken.OnNext(piece);
    }

    public static void Invoke_OnSummonSuccess(PieceData piece)
    {
        onSummonSuccess.OnNext(piece);
    }

    /// <summary>
    /// isMine is forwarded into the tuple's isHuman slot unchanged.
    /// </summary>
    public static void Invoke_OnGameOver(bool isMine, GameObject obj)
    {
        onGameOver.OnNext((isMine, obj));
    }

    /// <summary>
    /// Subscribers receive the timing string together with the piece that acted.
    /// </summary>
    public static void Invoke_OnEffectCheck(string timing, PieceData actPiece)
    {
        onEffectCheck.OnNext((timing, actPiece));
    }

    /// <summary>
    /// The list instance itself is published, so every subscriber sees the same object.
    /// </summary>
    public static void Invoke_OnEffectSelect(List<EffectContent> effectContent)
    {
        onEffectSelect.OnNext(effectContent);
    }

    public static void Invoke_OnEffectSelected(EffectContent effectContent)
    {
        onEffectSelected.OnNext(effectContent);
    }

    /// <summary>
    /// Publishes the array reference unchanged, so all subscribers share one array instance.
    /// </summary>
    public static void Invoke_OnEffectActivate(EffectContent[] effectContent)
    {
        onEffectActivate.OnNext(effectContent);
    }

    public static void Invoke_OnCardClicked(HandCardData handCard)
    {
        onCardClicked.OnNext(handCard);
    }

    public static void Invoke_OnCellClicked(Vector2Int cellPos)
    {
        onCellClicked.OnNext(cellPos);
    }

    public static void Invoke_OnPieceClicked(PieceData piece)
    {
        onPieceClicked.OnNext(piece);
    }

    public static void Invoke_OnFounClicked(FountainData foun)
    {
        onFounClicked.OnNext(foun);
    }

    /// <summary>
    /// The tuple is forwarded unchanged, including its result value.
    /// </summary>
    public static void Invoke_OnDoorClicked((bool isHuman, Vector2Int pos, int result) tuple)
    {
        onDoorClicked.OnNext(tuple);
    }

    /// <summary>
    /// Publishes the button text, so subscribers can tell apart which action the button stands for.
    /// </summary>
    public static void Invoke_OnExcuteButtonClicked(string text)
    {
        onExcuteButtonClicked.OnNext(text);
    }

    /// <summary>
    /// Forwards the boolean unchanged to subscribers of the detail button event.
    /// </summary>
    public static void Invoke_OnDetailButtonClicked(bool isMine)
    {
        onDetailButtonClicked.OnNext(isMine);
    }

    public static void Invoke_OnResetState(string text)
    {
        onResetState.OnNext(text);
    }
}
