/*
 * Diamond pickup that publishes GetDiamondEvent for Player when a Player-tagged collider enters
 * its trigger, then destroys itself.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;

public class Diamond : MonoBehaviour
{
    void Start()
    {
        this.OnTriggerEnter2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Player").Subscribe(_ =>
        {
            GetDiamond();
        }).AddTo(this);
    }

    void GetDiamond()
    {
        MessageBroker.Default.Publish(new GetDiamondEvent());
        Destroy(gameObject);
    }
}
