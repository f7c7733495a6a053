// Stand-in for the UniRx library (not the real one): a small self-contained Rx over System.IObservable
// with the operators and component triggers that the project calls, run by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { _subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer);
    }

    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action _onCompleted;
        public AnonymousObserver(Action<T> onNext, Action onCompleted) { _onNext = onNext; _onCompleted = onCompleted; }
        public void OnNext(T value) => _onNext(value);
        public void OnCompleted() => _onCompleted();
        public void OnError(Exception error) => throw error;
    }

    internal class Disposable : IDisposable
    {
        private Action _dispose;
        public bool IsDisposed => _dispose == null;
        public Disposable(Action dispose) { _dispose = dispose; }

        public void Dispose()
        {
            var dispose = _dispose;
            _dispose = null;
            dispose?.Invoke();
        }
    }

    public static class Observable
    {
        /// <summary>One value after dueTime of scaled frame time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => new AnonymousObservable<long>(o =>
            Engine.AddHook(Engine.HookKind.Timer, null, _ =>
            {
                o.OnNext(0L);
                o.OnCompleted();
            }, (float)dueTime.TotalSeconds));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            new AnonymousObservable<T>(o => source.Subscribe(x => { if (predicate(x)) o.OnNext(x); }, o.OnCompleted));

        /// <summary>Subscribes to the source again each time it completes.</summary>
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source) => new AnonymousObservable<T>(o =>
        {
            IDisposable current = null;
            var subscription = new Disposable(() => current?.Dispose());
            void Next()
            {
                if (!subscription.IsDisposed) current = source.Subscribe(o.OnNext, Next);
            }
            Next();
            return subscription;
        });

        /// <summary>Repeats the source; ends at its first value after the component's object is disabled.</summary>
        public static IObservable<T> RepeatUntilDisable<T>(this IObservable<T> source, Component component) => new AnonymousObservable<T>(o =>
        {
            IDisposable repeat = null;
            repeat = source.RepeatSafe().Subscribe(x =>
            {
                if (component.gameObject.activeInHierarchy) o.OnNext(x);
                else repeat.Dispose();
            });
            return repeat;
        });
    }

    public class CompositeDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        public void Add(IDisposable item) => _items.Add(item);

        public void Clear()
        {
            _items.ForEach(item => item.Dispose());
            _items.Clear();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(onNext, () => { });

        internal static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            source.Subscribe(new AnonymousObserver<T>(onNext, onCompleted));
    }
}

namespace UniRx.Triggers
{
    /// <summary>Streams of a component's frame and trigger events; they run while its object is active.</summary>
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component) => new AnonymousObservable<Unit>(o =>
            Engine.AddHook(Engine.HookKind.Update, component, _ => o.OnNext(Unit.Default)));

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) =>
            new AnonymousObservable<Collider2D>(o => Engine.AddHook(Engine.HookKind.Enter, component, o.OnNext));

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component) =>
            new AnonymousObservable<Collider2D>(o => Engine.AddHook(Engine.HookKind.Exit, component, o.OnNext));
    }
}
