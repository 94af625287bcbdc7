/*
 * Animates a two-leaf door with DOTween: child pivots found by name in Start swing outward and
 * narrow together, then return to rest.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UIElements;

public class DoorOpener : MonoBehaviour
{
    readonly Vector3 ROT_OPENED_LEFT = new Vector3(0, -90, 0);
    readonly Vector3 ROT_OPENED_RIGHT = new Vector3(0, 90, 0);

    readonly float DURATION = 0.3f;
    /// <summary>
    /// Local X scale while open; SCALE_CLOSED at 1 restores the normal width.
    /// </summary>
    readonly float SCALE_OPENED = 0.6f;

    readonly float SCALE_CLOSED = 1f;


    Transform left;
    Transform right;

    private void Start()
    {
        left = transform.Find("軸左");
        right = transform.Find("軸右");
    }

    public void OpenDoor()
    {
        // Open tweens run from 0 to 0.3s; closing tweens start at 1.4s, leaving the door fully
        // open for about 1.1s and shut by 1.7s.
        var sequence = DOTween.Sequence()
            .Insert(0f, left.DOLocalRotate(ROT_OPENED_LEFT, DURATION))
            .Insert(0f, left.DOScaleX(SCALE_OPENED, DURATION))
            .Insert(0f, right.DOLocalRotate(ROT_OPENED_RIGHT, DURATION))
            .Insert(0f, right.DOScaleX(SCALE_OPENED, DURATION))


            .Insert(1.4f, left.DOLocalRotate(Vector3.zero, DURATION))
            .Insert(1.4f, left.DOScaleX(SCALE_CLOSED, DURATION))
            .Insert(1.4f, right.DOLocalRotate(Vector3.zero, DURATION))
            .Insert(1.4f, right.DOScaleX(SCALE_CLOSED, DURATION));

    }
}
