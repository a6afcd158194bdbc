/*
 * Battery pickup that publishes GetBatteryEvent for Player when a Player-tagged collider enters
 * its trigger, then destroys itself.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;

public class Battery : MonoBehaviour
{

    void Start()
    {
        this.OnTriggerEnter2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Player").Subscribe(_ =>
        {
            GetBattery();
        }).AddTo(this);
    }

    void GetBattery()
    {
        MessageBroker.Default.Publish(new GetBatteryEvent());
        Destroy(gameObject);
    }
}
