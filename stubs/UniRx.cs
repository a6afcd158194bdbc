// A working replacement for UniRx, which no registry serves: the members that src/ calls, handed
// on to System.Reactive, which only this file sees (extern alias Rx).
extern alias Rx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx::System.Reactive.Concurrency;
using Rx::System.Reactive.Subjects;
using RxObservable = Rx::System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Hands each published message to the subscribers of its type.
    /// </summary>
    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();
        private readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message) => ((Subject<T>)Receive<T>()).OnNext(message);

        public IObservable<T> Receive<T>()
        {
            subjects.TryAdd(typeof(T), new Subject<T>());
            return (Subject<T>)subjects[typeof(T)];
        }
    }

    /// <summary>
    /// Streams of frames and of game time, and the operators that src/ chains on them.
    /// </summary>
    public static class Observable
    {
        private static readonly Subject<long> frames = new Subject<long>();
        private static readonly HistoricalScheduler clock = new HistoricalScheduler();

        static Observable()
        {
            Host.libraries += () =>
            {
                clock.AdvanceBy(TimeSpan.FromSeconds(Time.deltaTime));
                frames.OnNext(Host.frame);
            };
        }

        public static IObservable<long> EveryUpdate() => frames;

        public static IObservable<long> Timer(TimeSpan dueTime) => RxObservable.Timer(dueTime, clock);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => RxObservable.Select(source, selector);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => RxObservable.Where(source, predicate);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => Rx::System.ObservableExtensions.Subscribe(source, onNext);

        /// <summary>Ends the subscription when the component's object is destroyed.</summary>
        public static IDisposable AddTo(this IDisposable disposable, Component component)
        {
            component.gameObject.onDestroy += disposable.Dispose;
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>
    /// Hears the engine's trigger messages on its object and hands them on as streams.
    /// </summary>
    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        internal readonly Subject<Collider2D> enter = new Subject<Collider2D>();
        internal readonly Subject<Collider2D> stay = new Subject<Collider2D>();
        internal readonly Subject<Collider2D> exit = new Subject<Collider2D>();

        private void OnTriggerEnter2D(Collider2D other) => enter.OnNext(other);

        private void OnTriggerStay2D(Collider2D other) => stay.OnNext(other);

        private void OnTriggerExit2D(Collider2D other) => exit.OnNext(other);
    }

    /// <summary>
    /// The other collider of each trigger message, as a stream.
    /// </summary>
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) => Trigger(component.gameObject).enter;

        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this GameObject gameObject) => Trigger(gameObject).stay;

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this GameObject gameObject) => Trigger(gameObject).exit;

        private static ObservableTrigger2DTrigger Trigger(GameObject gameObject) => gameObject.GetComponent<ObservableTrigger2DTrigger>() ?? gameObject.AddComponent<ObservableTrigger2DTrigger>();
    }
}
