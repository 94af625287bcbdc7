/*
 * Maps battle events to audio: Start subscribes to BattleObserver streams, and each handler asks
 * AudioManager for a fixed BGM or sound-effect index. Every click stream shares one sound, and
 * ChangeBGM switches the music at most once.
 */
using UnityEngine;
using UniRx;

public class BattleAudio : MonoBehaviour
{
    bool isChanged;
    private void Start()
    {
        isChanged = false;
        // The music starts in the stream's completion callback; emitted values are ignored.
        BattleObserver.OnGameStart.Subscribe(
            unit => { },
            () => OnGameStart()
        );
        // A turn sound plays only when the turn reaches its end phase while the game is in play.
        BattleObserver.OnPhaseChanged
            .Where(_ => PhaseManager.GetGamePhase() is GamePhase.playing)
            .Where(phase => phase is TurnPhase.end)
            .Subscribe(_ => OnTurnChange());
        BattleObserver.OnMove.Subscribe(_ => OnMove());
        BattleObserver.OnGameOver.Subscribe(_ => OnGameOver());
        BattleObserver.OnCardClicked.Subscribe(_ => OnClick());
        BattleObserver.OnCellClicked.Subscribe(_ => OnClick());
        BattleObserver.OnPieceClicked.Subscribe(_ => OnClick());
        BattleObserver.OnFounClicked.Subscribe(_ => OnClick());
        BattleObserver.OnDoorClicked.Subscribe(_ => OnClick());
        BattleObserver.OnExcuteButtonClicked.Subscribe(_ => OnClick());
        BattleObserver.OnDetailButtonClicked.Subscribe(_ => OnClick());
    }

    void OnGameStart()
    {
        AudioManager.audioManager.PlayBGM(3);
    }

    void OnTurnChange()
    {
        AudioManager.audioManager.PlaySE(20);
    }

    void OnMove()
    {
        AudioManager.audioManager.PlaySE(17);
    }

    void OnGameOver()
    {
        AudioManager.audioManager.StopBGM();
    }

    public void OnClick()
    {
        AudioManager.audioManager.PlaySE(1);
    }

    public void ChangeBGM()
    {
        // Only Start resets isChanged, so any later call does nothing.
        if (isChanged) return;
        AudioManager.audioManager.PlayBGM(4);
        isChanged = true;
    }
}
