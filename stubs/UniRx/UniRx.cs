// Stand-in for UniRx: the observable type of the uFrame event bus with the two operators the game
// uses, Where and Subscribe(Action<T>), handed on to System.Reactive.
using System;
using System.Reactive.Linq;

namespace UniRx
{
    public interface IObservable<T>
    {
        System.IObservable<T> Source { get; }
    }

    internal sealed class Observable<T> : IObservable<T>
    {
        public Observable(System.IObservable<T> source) { Source = source; }

        public System.IObservable<T> Source { get; }
    }

    public static class ObservableExtensions
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new Observable<T>(Observable.Where(source.Source, predicate));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source.Source, onNext);
        }
    }
}
