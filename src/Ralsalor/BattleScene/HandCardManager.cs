/*
 * Saves the hand container's starting position in Start and moves it back there on every phase
 * change, undoing any drag scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class HandCardManager : MonoBehaviour
{
    private Vector3 basePos;

    void Start()
    {
        basePos = transform.position;

        //フェーズ変更を受け取る
        BattleObserver.OnPhaseChanged.Subscribe(_ => OnPhaseChanged());
    }

    private void OnPhaseChanged()
    {
        transform.position = basePos;
    }

}
