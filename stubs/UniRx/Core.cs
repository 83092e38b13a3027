// Stand-in for UniRx (the .NET 3.5-era flavour), which is not available here: core types, subjects and disposables.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public interface IObservable<out T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface IObserver<in T>
    {
        void OnNext(T value);
        void OnError(Exception error);
        void OnCompleted();
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public interface IProgress<in T>
    {
        void Report(T value);
    }

    public class Progress<T> : IProgress<T>
    {
        readonly Action<T> report;
        public Progress(Action<T> report) { this.report = report; }
        public void Report(T value) { report(value); }
    }

    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default { get { return default(Unit); } }
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    [Serializable]
    public struct Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>
    {
        readonly T1 item1;
        readonly T2 item2;
        public Tuple(T1 item1, T2 item2) { this.item1 = item1; this.item2 = item2; }
        public T1 Item1 { get { return item1; } }
        public T2 Item2 { get { return item2; } }
        public bool Equals(Tuple<T1, T2> other)
        {
            return EqualityComparer<T1>.Default.Equals(item1, other.item1) && EqualityComparer<T2>.Default.Equals(item2, other.item2);
        }
        public override bool Equals(object obj) { return obj is Tuple<T1, T2> && Equals((Tuple<T1, T2>)obj); }
        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(item1) * 31 + EqualityComparer<T2>.Default.GetHashCode(item2);
        }
        public override string ToString() { return "(" + item1 + ", " + item2 + ")"; }
    }

    public struct CancellationToken
    {
        readonly BooleanDisposable source;
        internal CancellationToken(BooleanDisposable source) { this.source = source; }
        public bool IsCancellationRequested { get { return source != null && source.IsDisposed; } }
    }

    public interface IScheduler { }

    public static class Scheduler
    {
        sealed class ThreadPoolScheduler : IScheduler { }
        // Work "on the thread pool" runs synchronously on the main frame loop.
        public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();
    }

    public static class Disposable
    {
        sealed class EmptyDisposable : IDisposable { public void Dispose() { } }
        sealed class ActionDisposable : IDisposable
        {
            Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }

        public static readonly IDisposable Empty = new EmptyDisposable();
        public static IDisposable Create(Action disposeAction) { return new ActionDisposable(disposeAction); }
    }

    internal sealed class BooleanDisposable : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    internal sealed class SerialDisposable : IDisposable
    {
        IDisposable current;
        bool disposed;
        public IDisposable Disposable
        {
            set
            {
                if (disposed) { if (value != null) value.Dispose(); return; }
                var old = current;
                current = value;
                if (old != null) old.Dispose();
            }
        }
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var old = current;
            current = null;
            if (old != null) old.Dispose();
        }
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (disposed) item.Dispose();
            else items.Add(item);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var copy = items.ToArray();
            items.Clear();
            foreach (var d in copy) d.Dispose();
        }
    }

    internal static class Stubs
    {
        public static readonly Action Nop = () => { };
        public static readonly Action<Exception> Throw = ex => ExceptionDispatchInfo.Capture(ex).Throw();
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (!stopped) onNext(value); }
        public void OnError(Exception error) { if (stopped) return; stopped = true; onError(error); }
        public void OnCompleted() { if (stopped) return; stopped = true; onCompleted(); }
    }

    // Forwards to the downstream observer until a terminal message or disposal, then drops the upstream subscription.
    internal sealed class Sink<T> : IObserver<T>, IDisposable
    {
        readonly IObserver<T> target;
        IDisposable upstream;
        bool done;

        public Sink(IObserver<T> target) { this.target = target; }

        public void SetUpstream(IDisposable d)
        {
            if (done) { if (d != null) d.Dispose(); }
            else upstream = d;
        }

        public void OnNext(T value) { if (!done) target.OnNext(value); }

        public void OnError(Exception error)
        {
            if (done) return;
            Dispose();
            target.OnError(error);
        }

        public void OnCompleted()
        {
            if (done) return;
            Dispose();
            target.OnCompleted();
        }

        public void Dispose()
        {
            done = true;
            var u = upstream;
            upstream = null;
            if (u != null) u.Dispose();
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var sink = new Sink<T>(observer);
            sink.SetUpstream(subscribe(sink));
            return sink;
        }
    }

    public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;
        Exception error;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        /// <summary>
        /// A null error is not rejected here, unlike UniRx, which throws ArgumentNullException; the
        /// subject then stops, and later subscribers get OnCompleted instead of OnError.
        /// </summary>
        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            this.error = error;
            var copy = observers.ToArray();
            observers.Clear();
            foreach (var o in copy) o.OnError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var copy = observers.ToArray();
            observers.Clear();
            foreach (var o in copy) o.OnCompleted();
        }

        /// <summary>
        /// A null observer is added without a check, where UniRx's Subject throws
        /// ArgumentNullException.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return Disposable.Empty;
            }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }

        /// <summary>
        /// After Dispose this stub ignores further messages and completes new subscribers at once,
        /// where UniRx's Subject throws ObjectDisposedException on later calls.
        /// </summary>
        public void Dispose()
        {
            stopped = true;
            observers.Clear();
        }
    }

    // Keeps the last value and hands it out on completion, also to late subscribers (used by PublishLast).
    internal sealed class AsyncSubject<T> : IObservable<T>, IObserver<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped, hasValue;
        T value;
        Exception error;

        public void OnNext(T value)
        {
            if (stopped) return;
            hasValue = true;
            this.value = value;
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            this.error = error;
            Flush();
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            Flush();
        }

        void Flush()
        {
            var copy = observers.ToArray();
            observers.Clear();
            foreach (var o in copy) Send(o);
        }

        void Send(IObserver<T> o)
        {
            if (error != null) { o.OnError(error); return; }
            if (hasValue) o.OnNext(value);
            o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped) { Send(observer); return Disposable.Empty; }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }
    }
}
