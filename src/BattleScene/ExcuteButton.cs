/*
 * Drives the single execute button, whose label is also the command it sends. Clicks on cards,
 * pieces and cells set or clear the label ("召喚", "移動", "攻撃", "選択") according to turn, phase and
 * side. Flags for effect selection and attack processing override the normal choices. A short
 * lockout after each reset drops gated clicks. Game over stops all updates except the game-over
 * handler itself.
 */
using System.Threading.Tasks;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UniRx;

public class ExcuteButton : MonoBehaviour
{
    private PhaseManager PhaseMng;
    private TextMeshProUGUI tmpro;
    private Button button;

    /// <summary>
    /// Set false for 50 ms by ResetAsync; card, cell, piece, fountain and door clicks in that
    /// window are ignored.
    /// </summary>
    private bool isSafe;
    /// <summary>
    /// Once game over sets it false it is never set true again, so every gated subscription stays
    /// silent.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// True between the start of an effect prompt and its completion; it turns piece clicks into
    /// "選択" and blanks card clicks.
    /// </summary>
    private bool isEffectSelecting;
    /// <summary>
    /// True from an attack until its counterpart is received; it blanks the button for any piece
    /// click.
    /// </summary>
    private bool isAttackProcessing;

    // Start is called before the first frame update
    void Start()
    {
        PhaseMng = GameObject.Find("GameManagers").GetComponent<PhaseManager>();

        // The label sits on the first child object; its text is exactly what OnExcuteButtonClicked
        // sends.
        tmpro = transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>();
        button = gameObject.GetComponent<Button>();

        isSafe = true;
        isPlaying = true;
        isEffectSelecting = false;
        isAttackProcessing = false;

        //フェーズ変更時に誤操作防止で実行ボタンを誤クリック一時防止状態に戻す
        //＋文案を消す
        BattleObserver.OnPhaseChanged.Where(_ => isPlaying)
            .Subscribe(_ => OnPhaseChanged());

        //カードクリック時
        BattleObserver.OnCardClicked.Where(_ => isSafe && isPlaying)
            .Subscribe(hand => OnCardClicked(hand));

        //マスクリック時
        BattleObserver.OnCellClicked.Where(_ => isSafe && isPlaying)
            .Subscribe(_ => OnCellClicked());

        //駒クリック時
        BattleObserver.OnPieceClicked.Where(_ => isSafe && isPlaying)
            .Subscribe(piece => OnPieceClicked(piece));

        //泉クリック時
        BattleObserver.OnFounClicked.Where(_ => isSafe && isPlaying)
            .Subscribe(_ => OnFounClicked());

        //扉クリック時
        BattleObserver.OnDoorClicked.Where(_ => isSafe && isPlaying)
            .Subscribe(_ => OnDoorClicked());

        //効果選択時
        BattleObserver.OnEffectSelect.Where(_ => isPlaying)
            .Subscribe(_ => OnEffectSelect());

        //効果選択完了時
        BattleObserver.OnEffectSelected.Where(_ => isPlaying)
            .Subscribe(_ => OnEffectSelected());

        //攻撃を受け取る
        BattleObserver.OnAttack.Where(_ => isPlaying)
            .Subscribe(_ => OnAttack());

        //被攻撃を受け取る
        BattleObserver.OnAttacked.Where(_ => isPlaying)
            .Subscribe(_ => OnAttacked());

        //選択リセット時
        BattleObserver.OnResetState.Where(_ => isPlaying)
            .Subscribe(_ => OnStateReset());

        //ゲーム終了時
        BattleObserver.OnGameOver
            .Subscribe(_ => OnGameOver());
    }

    //-----# カード選択時の反映 #-----

    private void OnCardClicked(HandCardData hand)
    {
        // During effect selection, cards cannot be used, whatever the phase.
        if (isEffectSelecting)
        {
            tmpro.text = "";
            button.interactable = false;
            return;
        }

        //-----# 自分の手札が選択された場合 #-----

        if (hand.isMyCard)
        {
            //自分の召喚フェーズの場合
            if (PhaseManager.isMyTurn && PhaseMng.GetPhase() == TurnPhase.summon)
            {
                tmpro.text = "召喚";
                button.interactable = true;
            }
            else
            {
                tmpro.text = "";
                button.interactable = false;
            }
        }

        //相手の手札が選択された場合

        else
        {
            tmpro.text = "";
            button.interactable = false;
        }
    }

    //-----# 駒選択時の反映 #-----

    private void OnPieceClicked(PieceData piece)
    {
        // The attack lock is checked before the effect-selection branch, so it takes priority.
        if (isAttackProcessing)
        {
            tmpro.text = "";
            button.interactable = false;
            return;
        }

        if (piece.isMyPiece)
        {
            // During effect selection, any own piece can be confirmed, regardless of turn or
            // phase.
            if (isEffectSelecting)
            {
                tmpro.text = "選択";
                button.interactable = true;
                return;
            }

            // On the opponent's turn an own piece leaves the button as it was, since no branch
            // here changes it.
            if (PhaseManager.isMyTurn)
            {
                //召喚フェーズの場合
                if (PhaseMng.GetPhase() == TurnPhase.summon)
                {
                    tmpro.text = "移動";
                    button.interactable = true;
                }
                //攻撃フェーズの場合
                else if (PhaseMng.GetPhase() == TurnPhase.attack)
                {
                    tmpro.text = "攻撃";
                    button.interactable = true;
                }
                else
                {
                    tmpro.text = "";
                    button.interactable = false;
                }
            }
        }

        //相手の駒が選択された場合

        else
        {
            tmpro.text = "";
            button.interactable = false;
        }
    }

    //-----# マス選択時の反映 #-----

    private void OnCellClicked()
    {
        // Clicking empty cells, fountains or doors clears the button through the same reset and
        // lockout.
        ResetAsync();
    }

    //-----# 泉選択時の反映 #-----

    private void OnFounClicked()
    {
        ResetAsync();
    }

    //-----# 扉選択時の反映 #-----

    private void OnDoorClicked()
    {
        ResetAsync();
    }

    //-----# 攻撃処理中の操作不能設定 #-----

    private void OnAttack()
    {
        isAttackProcessing = true;
    }

    //-----# 被攻撃処理後の操作可能設定 #-----

    private void OnAttacked()
    {
        isAttackProcessing = false;
    }

    //-----# 効果処理中の操作不能設定 #-----

    private void OnEffectSelect()
    {
        tmpro.text = "";
        button.interactable = false;
        isEffectSelecting = true;
        // Clears the attack lock, so piece clicks during the prompt reach the "選択" branch.
        isAttackProcessing = false;
    }

    //-----# 効果処理後の操作可能設定 #-----

    private void OnEffectSelected()
    {
        // ResetAsync is not awaited: the label clears and the flag drops at once, while isSafe
        // comes back 50 ms later.
        ResetAsync();
        isEffectSelecting = false;
    }

    //-----# 操作状態リセット # -----

    private void OnStateReset()
    {
        ResetAsync();
    }

    //-----# フェーズ変更時の不要ボタン削除 #-----

    private void OnPhaseChanged()
    {
        tmpro.text = "";
        button.interactable = false;
    }

    //-----# ゲームオーバー時の操作不能設定 #-----

    private void OnGameOver()
    {
        isPlaying = false;
        button.interactable = false;
    }

    //-----# 実行ボタン押下時の処理 #-----

    public void OnExcuteButtonClicked()
    {
        // Sends the label text as the command, then blanks the button so one press cannot be sent
        // twice.
        BattleObserver.Invoke_OnExcuteButtonClicked(tmpro.text);

        tmpro.text = "";
        button.interactable = false;
    }

    /// <summary>
    /// Runs up to its delay and returns to the caller there; the rest resumes 50 ms later.
    /// </summary>
    private async Task ResetAsync()
    {
        tmpro.text = "";
        button.interactable = false;
        isSafe = false;

        //誤クリック防止用に少し待機する
        await Task.Delay(50);
        isSafe = true;
    }

}
