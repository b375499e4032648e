/*
 * Builds a sequence that lifts and rotates the target together, then squashes its Y scale, with an
 * X move spanning the whole run, and plays it four times as a yoyo.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOMoveY(2, 1, false));
        sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        sequence.Append(target.DOScaleY(0.2f, 1));
        // At this point Duration(true) is 2 s (1 + 1), so the relative +4 X move covers both
        // steps.
        sequence.Insert(0, target.DOMoveX(4, sequence.Duration(true)).SetRelative());
        sequence.SetLoops(4, LoopType.Yoyo);
    }
}
