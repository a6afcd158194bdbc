/*
 * Goal object that publishes GoalEvent when a Player-tagged collider enters its trigger; Player
 * and GameManager both handle that event as a game clear.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System;

public class Tresure : MonoBehaviour
{

    void Start()
    {
        this.OnTriggerEnter2DAsObservable().Select(hit => hit.gameObject.tag).Where(tag => tag == "Player").Subscribe(_ =>
        {
            MessageBroker.Default.Publish(new GoalEvent());
        }).AddTo(this);
    }
}
