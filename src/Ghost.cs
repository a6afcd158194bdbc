/*
 * Ghost enemy that, once activated, slides back and forth along x by moveX over time seconds per
 * leg with a circular ease, flipping to face the other way at the end of each leg.
 */
using UnityEngine;
using DG.Tweening;

public class Ghost : Enemy
{
    [SerializeField] private float moveX;
    [SerializeField] private float time;
    private bool isTurned;

    protected override void MoveExtension()
    {
        // 動きを止めない
        transform.DOMoveX(transform.position.x + moveX, time).SetEase(Ease.InOutCirc).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
        {
            // isTurned alternates on every completed leg, so the ghost faces away after odd legs
            // and back after even ones.
            isTurned = !isTurned;
            if (isTurned)
            {
                transform.rotation = new Quaternion(0f, 180f, 0f, 0f);
            }
            else
            {
                transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
            }
        });
    }
}
