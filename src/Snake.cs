/*
 * Snake enemy that, once activated, slides back and forth along x by moveX over time seconds per
 * leg with a cubic ease, turning to face the other way at the end of each leg.
 */
using UnityEngine;
using DG.Tweening;

public class Snake : Enemy
{
    [SerializeField] private float moveX;
    [SerializeField] private float time;
    private bool isTurned;

    protected override void  MoveExtension()
    {
        // 動きを止めない
        transform.DOMoveX(transform.position.x + moveX, time).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
        {
            // The flag alternates on every completed leg, so odd legs end facing away and even
            // legs end facing back.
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
