// Stand-in for UniRx (the .NET 3.5-era flavour), which is not available here: factories and operators, timed on the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Provides the UniRx subscribe overloads, factories and operators as chains of observers that
    /// pass each notification on at once, in the frame where it arrives. Timers, timeouts, frame
    /// throttling and per-frame sources poll from MainThreadDispatcher's Update using Time.time or
    /// Time.frameCount, coroutine sources are stepped by Drive on the dispatcher, and no code here
    /// moves work to another thread.
    /// </summary>
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(_ => { }, Stubs.Throw, Stubs.Nop));
        }

        // Without onError an error is rethrown, as in UniRx.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Stubs.Throw, Stubs.Nop));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
        }
    }

    public static partial class Observable
    {
        static IObserver<T> Obs<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return new AnonymousObserver<T>(onNext, onError, onCompleted);
        }

        // ---- factories ----

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(o => subscribe(o) ?? Disposable.Empty);
        }

        public static IObservable<T> Return<T>(T value)
        {
            return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return Create<T>(o => { o.OnError(error); return Disposable.Empty; });
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Create<long>(o =>
            {
                var due = Time.time + (float)dueTime.TotalSeconds;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    if (Time.time < due) return true;
                    o.OnNext(0L);
                    o.OnCompleted();
                    return false;
                });
            });
        }

        public static IObservable<long> EveryUpdate()
        {
            return Create<long>(o =>
            {
                long count = 0;
                return MainThreadDispatcher.EveryFrame(() => { o.OnNext(count++); return true; });
            });
        }

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return FromCoroutine<T>((o, _) => coroutine(o));
        }

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Create<T>(o =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.Run(Drive(coroutine(o, new CancellationToken(cancel)), o.OnError, cancel, null));
                return cancel;
            });
        }

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine)
        {
            return Create<Unit>(o =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.Run(Drive(coroutine, o.OnError, cancel, () => { o.OnNext(Unit.Default); o.OnCompleted(); }));
                return cancel;
            });
        }

        // Steps the coroutine on the dispatcher; stops (disposing it) once cancelled, turns a thrown exception into OnError.
        static IEnumerator Drive(IEnumerator inner, Action<Exception> onError, BooleanDisposable cancel, Action onDone)
        {
            while (true)
            {
                if (cancel.IsDisposed)
                {
                    var d = inner as IDisposable;
                    if (d != null) d.Dispose();
                    yield break;
                }
                bool more;
                try { more = inner.MoveNext(); }
                catch (Exception e) { onError(e); yield break; }
                if (!more) break;
                // As in UniRx, an instruction yielded here that would throw hands its error to this coroutine's observer.
                var instruction = inner.Current as IYieldInstructionError;
                if (instruction != null && instruction.ThrowOnError)
                {
                    instruction.ThrowOnError = false;
                    yield return inner.Current;
                    instruction.ThrowOnError = true;
                    if (instruction.Error != null) { onError(instruction.Error); yield break; }
                    continue;
                }
                yield return inner.Current;
            }
            if (onDone != null && !cancel.IsDisposed) onDone();
        }

        public static IObservable<T> Amb<T>(params IObservable<T>[] sources)
        {
            return Create<T>(o =>
            {
                int winner = -1;
                var subs = new IDisposable[sources.Length];
                Func<int, bool> win = idx =>
                {
                    if (winner == -1)
                    {
                        winner = idx;
                        for (int j = 0; j < subs.Length; j++)
                            if (j != idx && subs[j] != null) subs[j].Dispose();
                    }
                    return winner == idx;
                };
                for (int i = 0; i < sources.Length; i++)
                {
                    int idx = i;
                    subs[i] = sources[i].Subscribe(Obs<T>(
                        v => { if (win(idx)) o.OnNext(v); },
                        e => { if (win(idx)) o.OnError(e); },
                        () => { if (win(idx)) o.OnCompleted(); }));
                    if (winner != -1 && winner != idx) subs[i].Dispose();
                }
                return Disposable.Create(() => { foreach (var s in subs) if (s != null) s.Dispose(); });
            });
        }

        public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources)
        {
            return Create<Unit>(o =>
            {
                var list = sources.ToList();
                int remaining = list.Count;
                var group = new CompositeDisposable();
                if (remaining == 0)
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                    return group;
                }
                foreach (var s in list)
                {
                    group.Add(s.Subscribe(Obs<Unit>(_ => { }, o.OnError, () =>
                    {
                        if (--remaining == 0) { o.OnNext(Unit.Default); o.OnCompleted(); }
                    })));
                }
                return group;
            });
        }

        // ---- operators ----

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(o));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o => source.Subscribe(Obs<T>(v =>
            {
                bool pass;
                try { pass = predicate(v); }
                catch (Exception e) { o.OnError(e); return; }
                if (pass) o.OnNext(v);
            }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Create<TR>(o => source.Subscribe(Obs<T>(v =>
            {
                TR r;
                try { r = selector(v); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnNext(r);
            }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Create<TR>(o =>
            {
                var group = new CompositeDisposable();
                int active = 1;
                Action done = () => { if (--active == 0) o.OnCompleted(); };
                group.Add(source.Subscribe(Obs<T>(v =>
                {
                    IObservable<TR> inner;
                    try { inner = selector(v); }
                    catch (Exception e) { o.OnError(e); return; }
                    active++;
                    group.Add(inner.Subscribe(Obs<TR>(o.OnNext, o.OnError, done)));
                }, o.OnError, done)));
                return group;
            });
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Do(onNext, _ => { }, () => { });
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return Create<T>(o => source.Subscribe(Obs<T>(v =>
            {
                try { onNext(v); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnNext(v);
            }, e => { onError(e); o.OnError(e); }, () => { onCompleted(); o.OnCompleted(); })));
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Create<T>(o =>
            {
                bool has = false;
                T last = default(T);
                var cmp = EqualityComparer<T>.Default;
                return source.Subscribe(Obs<T>(v =>
                {
                    if (has && cmp.Equals(last, v)) return;
                    has = true;
                    last = v;
                    o.OnNext(v);
                }, o.OnError, o.OnCompleted));
            });
        }

        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(Obs<T>(
                v => { o.OnNext(v); o.OnCompleted(); },
                o.OnError,
                () => o.OnError(new InvalidOperationException("sequence is empty")))));
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return Create<T>(o =>
            {
                var first = new SerialDisposable();
                var second = new SerialDisposable();
                first.Disposable = source.Subscribe(Obs<T>(o.OnNext, e =>
                {
                    var ex = e as TException;
                    if (ex == null) { o.OnError(e); return; }
                    IObservable<T> next;
                    try { next = errorHandler(ex); }
                    catch (Exception e2) { o.OnError(e2); return; }
                    second.Disposable = next.Subscribe(o);
                }, o.OnCompleted));
                return Disposable.Create(() => { first.Dispose(); second.Dispose(); });
            });
        }

        // Errors with TimeoutException when no message arrives within dueTime (game time).
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                var span = (float)dueTime.TotalSeconds;
                var due = Time.time + span;
                var sub = new SerialDisposable();
                var ticker = MainThreadDispatcher.EveryFrame(() =>
                {
                    if (Time.time < due) return true;
                    sub.Dispose();
                    o.OnError(new TimeoutException());
                    return false;
                });
                sub.Disposable = source.Subscribe(Obs<T>(
                    v => { due = Time.time + span; o.OnNext(v); },
                    e => { ticker.Dispose(); o.OnError(e); },
                    () => { ticker.Dispose(); o.OnCompleted(); }));
                return Disposable.Create(() => { ticker.Dispose(); sub.Dispose(); });
            });
        }

        // Emits the latest value once frameCount frames pass without a newer one.
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Create<T>(o =>
            {
                bool has = false;
                T latest = default(T);
                int fireFrame = 0;
                IDisposable ticker = null;
                var sub = source.Subscribe(Obs<T>(v =>
                {
                    latest = v;
                    has = true;
                    fireFrame = Time.frameCount + frameCount;
                    if (ticker != null) return;
                    ticker = MainThreadDispatcher.EveryFrame(() =>
                    {
                        if (has && Time.frameCount < fireFrame) return true;
                        ticker = null;
                        if (has) { has = false; o.OnNext(latest); }
                        return false;
                    });
                }, e =>
                {
                    if (ticker != null) ticker.Dispose();
                    o.OnError(e);
                }, () =>
                {
                    if (ticker != null) ticker.Dispose();
                    if (has) { has = false; o.OnNext(latest); }
                    o.OnCompleted();
                }));
                return Disposable.Create(() => { sub.Dispose(); if (ticker != null) ticker.Dispose(); });
            });
        }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Create<T>(o =>
            {
                var otherSub = other.Subscribe(Obs<TOther>(_ => o.OnCompleted(), o.OnError, Stubs.Nop));
                var sourceSub = source.Subscribe(o);
                return Disposable.Create(() => { otherSub.Dispose(); sourceSub.Dispose(); });
            });
        }

        // Everything already runs on the main frame loop, so these pass straight through.
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return source;
        }

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return source;
        }

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            var subject = new Subject<T>();
            return new ConnectableObservable<T>(source, subject, subject);
        }

        public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source)
        {
            var subject = new AsyncSubject<T>();
            return new ConnectableObservable<T>(source, subject, subject);
        }

        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            int count = 0;
            IDisposable connection = null;
            return Create<T>(o =>
            {
                var sub = source.Subscribe(o);
                if (++count == 1) connection = source.Connect();
                return Disposable.Create(() =>
                {
                    sub.Dispose();
                    if (--count == 0 && connection != null)
                    {
                        connection.Dispose();
                        connection = null;
                    }
                });
            });
        }

        sealed class ConnectableObservable<T> : IConnectableObservable<T>
        {
            readonly IObservable<T> source;
            readonly IObserver<T> subjectIn;
            readonly IObservable<T> subjectOut;
            IDisposable connection;

            public ConnectableObservable(IObservable<T> source, IObserver<T> subjectIn, IObservable<T> subjectOut)
            {
                this.source = source;
                this.subjectIn = subjectIn;
                this.subjectOut = subjectOut;
            }

            public IDisposable Connect()
            {
                if (connection == null) connection = source.Subscribe(subjectIn);
                return Disposable.Create(() =>
                {
                    var c = connection;
                    connection = null;
                    if (c != null) c.Dispose();
                });
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                return subjectOut.Subscribe(observer);
            }
        }
    }
}
