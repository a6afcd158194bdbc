/*
 * Medusa enemy that, once activated, glides linearly back and forth along x by moveX, taking a
 * fixed 10 seconds per leg and turning around at the end of each leg.
 */
using UnityEngine;
using DG.Tweening;

public class Medusa : Enemy
{
    [SerializeField] private float moveX;
    private bool isTurned;

    protected override void MoveExtension()
    {

        // 動きを止めない
        transform.DOMoveX(transform.position.x + moveX, 10f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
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
