// Stand-in for UniRx (the .NET 3.5-era flavour), which is not available here: the hidden dispatcher and the coroutine bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    // Hidden MonoBehaviour that runs UniRx's coroutines and per-frame polls; recreated when destroyed.
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        sealed class Ticker : IDisposable
        {
            public readonly Func<bool> Step;
            public bool Disposed;
            public Ticker(Func<bool> step) { Step = step; }
            public void Dispose() { Disposed = true; }
        }

        static MainThreadDispatcher instance;
        readonly List<Ticker> tickers = new List<Ticker>();

        static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("UniRxMainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public static Coroutine Run(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        // step runs once per frame from the next Update on, until it returns false or the handle is disposed.
        public static IDisposable EveryFrame(Func<bool> step)
        {
            var t = new Ticker(step);
            Instance.tickers.Add(t);
            return t;
        }

        void Update()
        {
            if (tickers.Count == 0) return;
            foreach (var t in tickers.ToArray())
            {
                var keep = false;
                if (!t.Disposed)
                {
                    try { keep = t.Step(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (!keep)
                {
                    t.Disposed = true;
                    tickers.Remove(t);
                }
            }
        }
    }

    // A yield instruction whose error the coroutine wrapper that yields it can take over, instead of having it thrown at the yield.
    internal interface IYieldInstructionError
    {
        Exception Error { get; }
        bool ThrowOnError { get; set; }
    }

    // Yieldable in a coroutine (a nested IEnumerator): waits until the source terminates.
    public class ObservableYieldInstruction<T> : IEnumerator, IDisposable, IYieldInstructionError
    {
        bool throwOnError;
        readonly IDisposable subscription;
        bool done, hasValue;
        T result;
        Exception error;

        internal ObservableYieldInstruction(IObservable<T> source, bool throwOnError)
        {
            this.throwOnError = throwOnError;
            subscription = source.Subscribe(new AnonymousObserver<T>(
                v => { hasValue = true; result = v; },
                e => { error = e; done = true; },
                () => done = true));
        }

        public T Result { get { return result; } }
        public bool HasError { get { return error != null; } }
        public Exception Error { get { return error; } }
        internal bool IsDone { get { return done; } }
        internal bool HasResult { get { return hasValue; } }
        bool IYieldInstructionError.ThrowOnError { get { return throwOnError; } set { throwOnError = value; } }

        object IEnumerator.Current { get { return null; } }

        bool IEnumerator.MoveNext()
        {
            if (!done) return true;
            if (throwOnError && error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return false;
        }

        void IEnumerator.Reset() { }

        public void Dispose() { subscription.Dispose(); }
    }

    public static partial class Observable
    {
        // As in UniRx, the default throws the error at the yield: the callers that read HasError afterwards pass throwOnError: false,
        // while the default/true callers (LoadTextures, Get(.., true)) never read HasError.
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
        {
            return new ObservableYieldInstruction<T>(source, true);
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError)
        {
            return new ObservableYieldInstruction<T>(source, throwOnError);
        }

        // Without onError an error is rethrown inside the dispatcher's coroutine (logged by the engine), as in UniRx.
        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source)
        {
            return MainThreadDispatcher.Run(Await(source, null, null));
        }

        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return MainThreadDispatcher.Run(Await(source, null, onError));
        }

        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, Action<Exception> onError)
        {
            return MainThreadDispatcher.Run(Await(source, onResult, onError));
        }

        static IEnumerator Await<T>(IObservable<T> source, Action<T> onResult, Action<Exception> onError)
        {
            var y = new ObservableYieldInstruction<T>(source, false);
            while (!y.IsDone) yield return null;
            if (y.HasError) (onError ?? Stubs.Throw)(y.Error);
            else if (y.HasResult && onResult != null) onResult(y.Result);
        }
    }
}
