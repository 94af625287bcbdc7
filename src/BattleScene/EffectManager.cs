/*
 * Turns battle events (summon, move, attack, break) into effect activations. For each event it
 * runs three checks in order (the acting piece itself, allied pieces, opposing pieces). Each check
 * clears a shared list, asks listeners through BattleObserver to report matching triggers, and
 * waits briefly while OnEffectTriggered fills the list. It then picks one effect per check: none,
 * the only one, a random one for the opponent, or one the player chooses. The three picks go out
 * together in one activation call. A single flag makes overlapping player choices wait for each
 * other.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UniRx;

public class EffectManager : MonoBehaviour
{
    private StageManager StageMng;

    /// <summary>
    /// Prompt text for the current player choice; it is static so other code can read it through
    /// GetEffectSelectStr, and it keeps its last value after the choice ends.
    /// </summary>
    private static string selectStr = "";

    /// <summary>
    /// Each list collects the triggers for one event kind; OnEffectTriggered picks the list by the
    /// timing suffix, and each check clears it before asking again.
    /// </summary>
    private List<EffectContent> TriggeredEffects_OnSummon;
    private List<EffectContent> TriggeredEffects_OnMove;
    private List<EffectContent> TriggeredEffects_OnAttack;
    private List<EffectContent> TriggeredEffects_OnBroken;

    /// <summary>
    /// Null means the player has not chosen yet; WaitWhileSelecting polls for it to become
    /// non-null.
    /// </summary>
    private EffectContent SelectedEffect;

    /// <summary>
    /// True from the moment the player is prompted until the choice resolves; any other selection
    /// that starts meanwhile waits on it.
    /// </summary>
    private bool isEffectSelecting;

    void Start()
    {
        // Needs a scene object named "GameManagers" that carries a StageManager; without one the
        // lookup fails and the target positions below cannot be resolved.
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();

        TriggeredEffects_OnSummon = new List<EffectContent>();
        TriggeredEffects_OnMove = new List<EffectContent>();
        TriggeredEffects_OnAttack = new List<EffectContent>();
        TriggeredEffects_OnBroken = new List<EffectContent>();

        SelectedEffect = new EffectContent();

        // The subscriptions below drop the Task each handler returns, so handlers for different
        // events can interleave at their awaits; isEffectSelecting is what keeps their player
        // prompts one at a time.
        isEffectSelecting = false;

        //召喚成功を受け取る
        BattleObserver.OnSummonSuccess.Subscribe(piece => OnSummonSuccess(piece));

        //移動を受け取る
        BattleObserver.OnMove.Subscribe(piece => OnMoveEffect(piece));

        //攻撃を受け取る
        BattleObserver.OnAttack.Subscribe(piece => OnAttackEffect(piece));

        //破壊を受け取る
        BattleObserver.OnBroken.Subscribe(piece => OnBrokenEffect(piece));

        //効果選択結果を受け取る
        BattleObserver.OnEffectSelected.Subscribe(effect => OnEffectSelected(effect));
    }

    //-----# 召喚成功時 #-----

    private async Task OnSummonSuccess(PieceData piece)
    {
        // Slot 0 holds the effect for this piece, slot 1 for allies, slot 2 for opponents; a slot
        // stays null when nothing fired for that scope.
        EffectContent[] contents = new EffectContent[3];

        // Clearing before each check keeps triggers from the previous scope out of this one.
        ResetEffectHolders(TriggeredEffects_OnSummon);
        BattleObserver.Invoke_OnEffectCheck("この駒の召喚時", piece);

        // Waits 100 ms before the list is read, so triggers reported in that window are counted.
        await Task.Delay(100);
        contents[0] = await OnSelectEffect(TriggeredEffects_OnSummon, "この駒の召喚時", piece);


        ResetEffectHolders(TriggeredEffects_OnSummon);
        BattleObserver.Invoke_OnEffectCheck("味方駒の召喚時", piece);

        await Task.Delay(100);
        contents[1] = await OnSelectEffect(TriggeredEffects_OnSummon, "味方駒の召喚時", piece);


        ResetEffectHolders(TriggeredEffects_OnSummon);
        BattleObserver.Invoke_OnEffectCheck("相手駒の召喚時", piece);

        await Task.Delay(100);
        contents[2] = await OnSelectEffect(TriggeredEffects_OnSummon, "相手駒の召喚時", piece);


        BattleObserver.Invoke_OnEffectActivate(contents);

    }

    //-----# 移動時 #-----

    private async Task OnMoveEffect(PieceData piece)
    {
        // Same three-scope sequence as the summon handler, using the move list.
        EffectContent[] contents = new EffectContent[3];

        ResetEffectHolders(TriggeredEffects_OnMove);
        BattleObserver.Invoke_OnEffectCheck("この駒の移動時", piece);

        await Task.Delay(100);
        contents[0] = await OnSelectEffect(TriggeredEffects_OnMove, "この駒の移動時", piece);


        ResetEffectHolders(TriggeredEffects_OnMove);
        BattleObserver.Invoke_OnEffectCheck("味方駒の移動時", piece);

        await Task.Delay(100);
        contents[1] = await OnSelectEffect(TriggeredEffects_OnMove, "味方駒の移動時", piece);


        ResetEffectHolders(TriggeredEffects_OnMove);
        BattleObserver.Invoke_OnEffectCheck("相手駒の移動時", piece);

        await Task.Delay(100);
        contents[2] = await OnSelectEffect(TriggeredEffects_OnMove, "相手駒の移動時", piece);


        BattleObserver.Invoke_OnEffectActivate(contents);
    }

    //-----# 攻撃時 #-----

    private async Task OnAttackEffect(PieceData piece)
    {
        // Same three-scope sequence as the summon handler, using the attack list.
        EffectContent[] contents = new EffectContent[3];

        ResetEffectHolders(TriggeredEffects_OnAttack);
        BattleObserver.Invoke_OnEffectCheck("この駒の攻撃時", piece);

        await Task.Delay(100);
        contents[0] = await OnSelectEffect(TriggeredEffects_OnAttack, "この駒の攻撃時", piece);


        ResetEffectHolders(TriggeredEffects_OnAttack);
        BattleObserver.Invoke_OnEffectCheck("味方駒の攻撃時", piece);

        await Task.Delay(100);
        contents[1] = await OnSelectEffect(TriggeredEffects_OnAttack, "味方駒の攻撃時", piece);


        ResetEffectHolders(TriggeredEffects_OnAttack);
        BattleObserver.Invoke_OnEffectCheck("相手駒の攻撃時", piece);

        await Task.Delay(100);
        contents[2] = await OnSelectEffect(TriggeredEffects_OnAttack, "相手駒の攻撃時", piece);


        BattleObserver.Invoke_OnEffectActivate(contents);
    }

    //-----# 破壊時 #-----

    private async Task OnBrokenEffect(PieceData piece)
    {
        // Same three-scope sequence as the summon handler, using the break list.
        EffectContent[] contents = new EffectContent[3];

        ResetEffectHolders(TriggeredEffects_OnBroken);
        BattleObserver.Invoke_OnEffectCheck("この駒の破壊時", piece);

        await Task.Delay(100);
        contents[0] = await OnSelectEffect(TriggeredEffects_OnBroken, "この駒の破壊時", piece);


        ResetEffectHolders(TriggeredEffects_OnBroken);
        BattleObserver.Invoke_OnEffectCheck("味方駒の破壊時", piece);

        await Task.Delay(100);
        contents[1] = await OnSelectEffect(TriggeredEffects_OnBroken, "味方駒の破壊時", piece);


        ResetEffectHolders(TriggeredEffects_OnBroken);
        BattleObserver.Invoke_OnEffectCheck("相手駒の破壊時", piece);

        await Task.Delay(100);
        contents[2] = await OnSelectEffect(TriggeredEffects_OnBroken, "相手駒の破壊時", piece);


        BattleObserver.Invoke_OnEffectActivate(contents);
    }

    //-----# 発動する効果をリストに保持しておく #-----

    public void OnEffectTriggered(string timing, EffectContent effect)
    {
        // The target cell is fixed when the trigger is recorded, so later movement of the pieces
        // does not change where the effect lands.
        effect.targetCellPos = GetTargetCellPos(effect.target, effect.sourcePiece, effect.actPiece);

        // Sorts by the last three characters, e.g. "味方駒の攻撃時" gives "攻撃時" and goes to the attack
        // list; other suffixes are silently dropped, and a timing shorter than three characters
        // makes Substring throw.
        switch (timing.Substring(timing.Length - 3))
        {
            case "召喚時": TriggeredEffects_OnSummon.Add(effect); break;
            case "移動時": TriggeredEffects_OnMove.Add(effect); break;
            case "攻撃時": TriggeredEffects_OnAttack.Add(effect); break;
            case "破壊時": TriggeredEffects_OnBroken.Add(effect); break;
        }
    }

    private Vector2Int GetTargetCellPos(string target, PieceData sourcePiece, PieceData actPiece)
    {
        // Own and opposing fountains or doors are resolved relative to the side of the source
        // piece; an unknown target gives (0,0).
        switch (target)
        {
            case "この駒": return sourcePiece.cellPos;
            case "起点駒": return actPiece.cellPos;
            case "自分泉": return StageMng.GetFountainData(sourcePiece.isMyPiece).cellPos;
            case "相手泉": return StageMng.GetFountainData(!sourcePiece.isMyPiece).cellPos;
            case "自分扉": return StageMng.GetDoorCellPos(sourcePiece.isMyPiece);
            case "相手扉": return StageMng.GetDoorCellPos(!sourcePiece.isMyPiece);
            default: return new Vector2Int();
        }
    }

    //-----# 複数効果がおこる時に選択を促す #-----

    private async Task<EffectContent> OnSelectEffect(List<EffectContent> TriggeredEffects, string timing, PieceData piece)
    {
        // Works on a copy, so a later check that clears the shared list during the awaits below
        // cannot empty this check's candidates.
        TriggeredEffects = new List<EffectContent>(TriggeredEffects);
        // Another prompt is still open; this check waits for it without a timeout before going on.
        if (isEffectSelecting)
        {
            Debug.Log("効果選択中に別の効果選択が割り込みました。待機します。");
            await WaitWhileOtherEffectSellect(() => isEffectSelecting);
            Debug.Log("効果選択待機終了");
        }
        if (TriggeredEffects.Count == 0)
        {
            Debug.Log("発動する効果がありませんでした：" + piece.name + " / " + timing);
            return null;
        }
        else if (TriggeredEffects.Count == 1)
        {
            Debug.Log("発動する効果が１つありました：" + piece.name + " / " + timing);
            return TriggeredEffects[0];
        }
        else if (TriggeredEffects.Count > 1)
        {
            Debug.Log("発動する効果が２つ以上ありました：" + piece.name + " / " + timing);

            // Only the first candidate decides whose effects these are; for the opponent one is
            // picked at random with no prompt.
            if (!TriggeredEffects[0].sourcePiece.isMyPiece)
            {
                //相手の複数効果処理（ランダム選択とする）
                return TriggeredEffects[Random.Range(0, TriggeredEffects.Count)];
            }

            isEffectSelecting = true;
            // Cleared so the poll below waits for a new choice and does not reuse an older one.
            SelectedEffect = null;

            // Example: own piece A with timing "この駒の召喚時" gives "自分 の A の 召喚 により、…", because
            // Substring(4,2) takes the two characters "召喚"; timings shorter than six characters
            // would throw.
            selectStr = (piece.isMyPiece ? "自分" : "相手") + " の " + piece.name + " の " + timing.Substring(4, 2) + " により、" + "\n複数の【" + timing + "】効果トリガーが起動しました。"
                + "\n" + "効果を発動する駒を選択してください。";

            //選択可能駒を光らせる
            BattleObserver.Invoke_OnEffectSelect(TriggeredEffects);

            //選択されるまで待機
            return await WaitWhileSelecting(() => SelectedEffect == null, TriggeredEffects);
        }

        return null;
    }

    //-----# 効果選択完了 #-----

    private void OnEffectSelected(EffectContent effect)
    {
        // Fires for every OnEffectSelected event, including the one WaitWhileSelecting publishes
        // itself, which only sets the same value again.
        SelectedEffect = effect;
    }

    //-----# 効果保持オブジェクトを初期化する #-----

    private void ResetEffectHolders(List<EffectContent> TriggeredEffects)
    {
        TriggeredEffects.Clear();
        // While a prompt is open the pending choice is kept, so a clear from an interleaved
        // handler does not discard it.
        if (!isEffectSelecting) SelectedEffect = null;
    }

    //-----# 駒選択完了までの待機 #-----

    private async Task<EffectContent> WaitWhileSelecting(System.Func<bool> predicate, List<EffectContent> TriggeredEffects)
    {
        // Polls every 50 ms; after more than 1,000 polls (about 50 seconds or more) it gives up
        // and picks a candidate at random.
        int count = 0;

        while (predicate())
        {
            await Task.Delay(50);
            count++;
            if (count > 1_000)
            {
                Debug.Log("選択時間切れのため効果ランダム発動");
                var content = TriggeredEffects[Random.Range(0, TriggeredEffects.Count)];
                // The timed-out pick is published like a player choice, and the flag is cleared so
                // waiting checks can go on.
                BattleObserver.Invoke_OnEffectSelected(content);
                isEffectSelecting = false;
                return content;
            }
        }
        // Republishes the final choice so other listeners, such as the execute button, see that
        // the selection ended.
        BattleObserver.Invoke_OnEffectSelected(SelectedEffect);

        isEffectSelecting = false;

        return SelectedEffect;
    }

    //-----# 他の効果選択完了までの待機 #-----

    private async Task WaitWhileOtherEffectSellect(System.Func<bool> predicate)
    {
        // Polls every 50 ms until the other prompt clears the flag.
        while (predicate())
        {
            await Task.Delay(50);
        }
        return;
    }

    /// <summary>
    /// Returns the most recent prompt text, which stays set after the selection is over.
    /// </summary>
    public static string GetEffectSelectStr()
    {
        return selectStr;
    }

}
