// Stand-in for UniRx: Subject, ReactiveProperty (new subscribers get the current value; an equal
// value does not notify), Where, Subscribe (OnNext, OnCompleted), AddTo (disposed with the
// GameObject), Unit, and awaiting a Coroutine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
    }

    sealed class Subscription : IDisposable
    {
        readonly Action dispose;
        public Subscription(Action dispose) { this.dispose = dispose; }
        public void Dispose() => dispose();
    }

    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action onCompleted;
        public AnonymousObserver(Action<T> onNext, Action onCompleted) { this.onNext = onNext; this.onCompleted = onCompleted; }
        public void OnNext(T value) => onNext(value);
        public void OnCompleted() => onCompleted?.Invoke();
        public void OnError(Exception error) => throw error;
    }

    public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        readonly List<IObserver<T>> observers = new();
        bool completed, disposed;

        public void OnNext(T value)
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (completed) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnCompleted()
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
            if (completed) return;
            completed = true;
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnCompleted();
        }

        /// <summary>
        /// Throws the error at the caller instead of passing it to the observers, unlike UniRx,
        /// whose OnError notifies every observer and ends the subject.
        /// </summary>
        public void OnError(Exception error) => throw error;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (completed) { observer.OnCompleted(); return new Subscription(() => { }); }
            observers.Add(observer);
            return new Subscription(() => observers.Remove(observer));
        }

        public void Dispose()
        {
            disposed = true;
            observers.Clear();
        }
    }

    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        readonly List<IObserver<T>> observers = new();
        T current;

        public ReactiveProperty(T initialValue) { current = initialValue; }

        public T Value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                current = value;
                foreach (var o in observers.ToArray()) o.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            observer.OnNext(current);
            return new Subscription(() => observers.Remove(observer));
        }

        public void Dispose() => observers.Clear();
    }

    public static class Observable
    {
        sealed class WhereObservable<T> : IObservable<T>
        {
            readonly IObservable<T> source;
            readonly Func<T, bool> predicate;
            public WhereObservable(IObservable<T> source, Func<T, bool> predicate) { this.source = source; this.predicate = predicate; }
            public IDisposable Subscribe(IObserver<T> observer) =>
                source.Subscribe(new AnonymousObserver<T>(v => { if (predicate(v)) observer.OnNext(v); }, observer.OnCompleted));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => new WhereObservable<T>(source, predicate);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new AnonymousObserver<T>(onNext, null));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            source.Subscribe(new AnonymousObserver<T>(onNext, onCompleted));
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            gameObject.disposeOnDestroy.Add(disposable);
            return disposable;
        }
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);
    }

    public static class CoroutineAsyncExtensions
    {
        public static TaskAwaiter GetAwaiter(this Coroutine coroutine) => coroutine.Completion.GetAwaiter();
    }
}
