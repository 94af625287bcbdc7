using UnityEngine;
using UnityEngine.Events;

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
