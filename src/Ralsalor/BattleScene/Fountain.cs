/*
 * Keeps the state of one side's fountain: HP, vessel (maximum energy) and energy. It subscribes to
 * phase, summon, damage and effect events, filtering by its side or cell. A coroutine watches HP
 * and reports game over once HP reaches zero or below. Effects reach it by matching their target
 * cell to its cell, which OnSetFountain must have set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class Fountain : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    private StageManager StageMng;

    /// <summary>
    /// Public so the same data object can be passed to StageManager on clicks.
    /// </summary>
    public FountainData data;

    void Start()
    {
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();

        // The side is decided by the "MyBattleObj" tag; any other tag counts as the opponent's
        // fountain.
        data.isMyFoun = gameObject.CompareTag("MyBattleObj");

        // Starting values: 200 HP, 3 vessel, 3 energy.
        data.HP = 200;
        data.vessel = 3;
        data.energy = 3;

        StartCoroutine(HPCounter());

        //フェーズ変更を受け取る
        BattleObserver.OnPhaseChanged.Where(_ => PhaseManager.GetGamePhase() == GamePhase.playing)
            .Subscribe(phase => OnPhaseChanged(phase));

        //召喚を受け取る
        BattleObserver.OnSummon.Where(tuple => data.isMyFoun == tuple.handCard.isMyCard)
            .Subscribe(tuple => OnSummon(tuple.handCard));

        //ダメージを受け取る
        BattleObserver.OnDamage.Where(t => t.pos == data.cellPos)
            .Subscribe(t => OnDammaged(t.amount));

        //効果発動を受け取る
        BattleObserver.OnEffectActivate
            .Subscribe(contents => OnEffectActivate(contents));
    }

    //-----# 盤面設置時 #-----

    public void OnSetFountain(Vector2Int cellPos)
    {
        data.cellPos = cellPos;

        // Board x and y map to world x and z; 0.1 lifts the model slightly.
        transform.position = new Vector3(cellPos.x, 0.1f, cellPos.y);

        StageMng.SetObjectInCell(cellPos, gameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        StageMng.InvokeCellClicked(data);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StageMng.InvokeCellEnter(data.cellPos);
    }

    //-----# フェーズ変更時 #-----

    public void OnPhaseChanged(TurnPhase phase)
    {
        // Reacts only during its own side's turn.
        if (data.isMyFoun != PhaseManager.isMyTurn)
        {
            return;
        }

        switch (phase)
        {
            case TurnPhase.start:
                OnStartPhase();
                break;
        }
    }

    //-----# スタートフェーズ時の器回復 #-----

    private void OnStartPhase()
    {
        // Example: vessel 3 becomes 4 and energy is refilled to 4, so unspent energy does not
        // carry over.
        data.vessel++;
        data.energy = data.vessel;
    }

    //-----# カード召喚時のエネルギー消費 #-----

    public void OnSummon(HandCardData hand)
    {
        // The card's cost comes out of this side's energy, since the subscription filters on card
        // ownership.
        data.energy -= hand.characterData.cost;
    }

    //-----# ダメージを受けた時 #-----

    public void OnDammaged(int dif)
    {
        data.HP -= dif;

        // Every hit that leaves HP below 60 calls ChangeBGM again, not only the first.
        if (data.HP < 60)
            GameObject.Find("GameManagers").GetComponent<BattleAudio>().ChangeBGM();
    }

    //-----# HPが0になると破壊 #-----

    public void OnBroken()
    {
        // Reports which side lost, then hides the fountain.
        BattleObserver.Invoke_OnGameOver(data.isMyFoun, gameObject);

        gameObject.SetActive(false);
    }

    //-----# 回復 #-----

    public void OnHealed(int dif)
    {
        data.HP += dif;
    }

    //-----# 器の増減 #-----

    public void OnVesselChanged(int dif)
    {
        data.vessel += dif;
    }

    //-----# 効果対象なら起動 #-----

    private void OnEffectActivate(EffectContent[] contents)
    {
        for (int i = 0; i < contents.Length; i++)
        {
            if (contents[i] == null) continue;
            // Only effects whose resolved target cell equals this fountain's cell apply.
            if (contents[i].targetCellPos != data.cellPos) continue;

            Debug.Log("泉が対象の効果発動：" + contents[i].content);

            switch (contents[i].content)
            {
                case "ダメージ":
                    OnDammaged(contents[i].amount); break;

                case "回復":
                    OnHealed(contents[i].amount); break;

                case "器":
                    OnVesselChanged(contents[i].amount); break;

                case "入れ替え":
                    // Swaps the board objects and moves to the source piece's cell, e.g. fountain
                    // (0,0) and piece (2,3) → fountain at (2,3).
                    StageMng.ExchangeObjects(data.cellPos, contents[i].sourcePiece.cellPos);
                    data.cellPos = contents[i].sourcePiece.cellPos;
                    transform.position = new Vector3(data.cellPos.x, 0.1f, data.cellPos.y);
                    break;
            }
        }
    }

    //-----# HP監視 #-----

    private IEnumerator HPCounter()
    {
        // The one-second wait lets start-up values settle before the HP check; after a single
        // report of the break the coroutine ends.
        yield return new WaitForSeconds(1);
        yield return new WaitWhile(() => data.HP > 0);
        OnBroken();
    }

}
