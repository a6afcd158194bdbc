/*
 * Bat enemy that, once its Enemy base activates it, bobs forever between its starting height and
 * moveY above it, taking time seconds for each leg.
 */
using UnityEngine;
using DG.Tweening;

public class Bat : Enemy
{
    [SerializeField] private float moveY;
    [SerializeField] private float time;

    protected override void  MoveExtension()
    {
        // 動きを止めない
        transform.DOMoveY(transform.position.y + moveY, time).SetEase(Ease.InOutQuart).SetLoops(-1, LoopType.Yoyo);
    }
}
