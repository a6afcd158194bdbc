/*
 * Base enemy. A Player-tagged collider entering its trigger publishes HitEnemy with this enemy's
 * damage. The first time it enters an EnemyMoveArea-tagged trigger, it starts the subclass
 * movement through MoveExtension.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public abstract class Enemy : MonoBehaviour
{
    [SerializeField] private float damage = 10f;
    private bool animated;

    protected abstract void MoveExtension();

    protected void Start()
    {
        this.OnTriggerEnter2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Player").Subscribe(_ =>
        {
            MessageBroker.Default.Publish(new HitEnemy() { damage = damage });
        }).AddTo(this);

        this.OnTriggerEnter2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "EnemyMoveArea").Subscribe(_ =>
        {
            // The flag lets MoveExtension run only once, so re-entering the area does not stack
            // extra endlessly looping tweens.
            if (!animated)
            {
                animated = true;
                MoveExtension();
            }
        }).AddTo(this);
    }
}
