/*
 * Wraps UnityWebRequest GET, POST, PUT and asset-bundle downloads as UniRx observables. Each
 * public method defers to Observable.FromCoroutine and builds the request inside the lambda, so
 * every subscription sends its own request, which Fetch or FetchAssetBundle then drives. Those
 * coroutines poll or await the request and report progress. They end either with OnError carrying
 * a UnityWebRequestErrorException or with one OnNext followed by OnCompleted, and a cancelled run
 * ends with neither. The exception class parses a numeric status code from the front of the
 * request's error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

namespace UniRx
{
    /// <summary>
    /// hide ObservableWWW
    /// </summary>
    public static class ObservableUnityWebRequest
    {
        #region Get

        public static IObservable<UnityWebRequest> GetWWW(string uri, Dictionary<string, string> headers, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<UnityWebRequest>((observer, cancellation) => Fetch(UnityWebRequest.Get(uri).WithHeaders(headers), observer, progress, cancellation));
        }

        #endregion

        #region Post

        public static IObservable<UnityWebRequest> PostWWW(string uri, Dictionary<string, string> headers, Dictionary<string, string> formFields, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<UnityWebRequest>((observer, cancellation) => Fetch(UnityWebRequest.Post(uri, formFields).WithHeaders(headers), observer, progress, cancellation));
        }

        #endregion

        #region Put

        public static IObservable<UnityWebRequest> PutWWW(string uri, Dictionary<string, string> headers, string bodyData, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<UnityWebRequest>((observer, cancellation) => Fetch(UnityWebRequest.Put(uri, bodyData).WithHeaders(headers), observer, progress, cancellation));
        }

        #endregion

        #region AssetBundle

        public static IObservable<AssetBundle> GetAssetBundle(string uri, uint crc, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<AssetBundle>((observer, cancellation) => FetchAssetBundle(UnityWebRequest.GetAssetBundle(uri, crc), observer, progress, cancellation));
        }

        public static IObservable<AssetBundle> GetAssetBundle(string uri, uint version, uint crc, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<AssetBundle>((observer, cancellation) => FetchAssetBundle(UnityWebRequest.GetAssetBundle(uri, version, crc), observer, progress, cancellation));
        }

        public static IObservable<AssetBundle> GetAssetBundle(string uri, Hash128 hash, uint crc, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<AssetBundle>((observer, cancellation) => FetchAssetBundle(UnityWebRequest.GetAssetBundle(uri, hash, crc), observer, progress, cancellation));
        }

        #endregion

        // Utility
        static UnityWebRequest WithHeaders(this UnityWebRequest self, Dictionary<string, string> headers)
        {
            // A null dictionary throws when it is enumerated, before the request is sent.
            foreach (var item in headers)
            {
                self.SetRequestHeader(item.Key, item.Value);
            }
            return self;
        }

        static IEnumerator Fetch(UnityWebRequest www, IObserver<UnityWebRequest> observer, IProgress<float> reportProgress, CancellationToken cancel)
        {
            // The using block disposes the request when the coroutine finishes, so subscribers
            // must read what they need from it during OnNext.
            using (www)
            {
                if (reportProgress != null)
                {
                    // Reporting progress needs polling, so the request is started without waiting
                    // and downloadProgress is reported once per frame until it is done or
                    // cancelled.
                    www.SendWebRequest();
                    while (!www.isDone && !cancel.IsCancellationRequested)
                    {
                        try
                        {
                            reportProgress.Report(www.downloadProgress);
                        }
                        catch (Exception ex)
                        {
                            // A throwing progress reporter is turned into OnError and ends the
                            // download.
                            observer.OnError(ex);
                            yield break;
                        }
                        yield return null;
                    }
                }
                else
                {
                    if (!www.isDone)
                    {
                        // Without progress, yielding the send operation lets Unity resume this
                        // coroutine once the request completes, so cancellation is only noticed
                        // after that.
                        yield return www.SendWebRequest();
                    }
                }

                // check cancellation before error handling
                if (cancel.IsCancellationRequested) yield break;

                if (reportProgress != null)
                {
                    try
                    {
                        // One last report after completion lets the observer see the final
                        // progress value.
                        reportProgress.Report(www.downloadProgress);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    // A non-empty error string passes the response body to the exception as its
                    // Text instead of emitting the request.
                    observer.OnError(new UnityWebRequestErrorException(www, www.downloadHandler.text));
                }
                else
                {
                    observer.OnNext(www);
                    observer.OnCompleted();
                }
            }
        }


        private static IEnumerator FetchAssetBundle(UnityWebRequest www, IObserver<AssetBundle> observer, IProgress<float> reportProgress, CancellationToken cancel)
        {
            using (www)
            {
                // The request is sent at once in both branches and is never yielded as an
                // operation, only polled frame by frame.
                www.SendWebRequest();

                if (reportProgress != null)
                {
                    while (!www.isDone && !cancel.IsCancellationRequested)
                    {
                        try
                        {
                            reportProgress.Report(www.downloadProgress);
                        }
                        catch (Exception ex)
                        {
                            observer.OnError(ex);
                            yield break;
                        }
                        yield return null;
                    }
                }
                else
                {
                    // if eschew Progress -> one frame delay but can return www.assetBundle(UnityEngine's bug, sometimes can't get bundle)
                    while (!www.isDone && !cancel.IsCancellationRequested)
                    {
                        yield return null;
                    }
                }

                // check cancellation before error handling
                if (cancel.IsCancellationRequested) yield break;

                if (reportProgress != null)
                {
                    try
                    {
                        reportProgress.Report(www.downloadProgress);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    // Unlike Fetch, no response text is attached, so the exception's Text is empty
                    // and ToString shows only the raw error.
                    observer.OnError(new UnityWebRequestErrorException(www, string.Empty));
                }
                else
                {
                    // intentional(if not eschew Progress -> sometimes can't get bundle, UnityEngine's bug)
                    var assetBundle = (www.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                    // The bundle comes from the DownloadHandlerAssetBundle that
                    // UnityWebRequest.GetAssetBundle installs, and it is emitted before the
                    // request is disposed.
                    observer.OnNext(assetBundle);
                    observer.OnCompleted();
                }
            }
        }
    }

    /// <summary>
    /// Built from a failed request, this exception captures the raw error, the response headers and
    /// the body text, and tries to read a status code from the error.
    /// </summary>
    public class UnityWebRequestErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public string Text { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public UnityWebRequest WWW { get; private set; }

        public UnityWebRequestErrorException(UnityWebRequest www, string text)
        {
            this.WWW = www;
            this.RawErrorMessage = www.error;
            this.ResponseHeaders = www.GetResponseHeaders();
            this.HasResponse = false;
            this.Text = text;

            // This splits on spaces and colons and tries the first piece as an integer. An error
            // such as '404 Not Found' gives HasResponse true and StatusCode 404, while text
            // starting with a word leaves HasResponse false and StatusCode at its default of 0.
            var splitted = RawErrorMessage.Split(' ', ':');
            int statuCode;
            if (splitted.Length > 0 && int.TryParse(splitted[0], out statuCode))
            {
                HasResponse = true;
                StatusCode = (HttpStatusCode)statuCode;
            }
        }

        public override string ToString()
        {
            // The body text is appended after a single space only when there is some.
            if (string.IsNullOrEmpty(Text))
            {
                return RawErrorMessage;
            }
            return RawErrorMessage + " " + Text;
        }
    }
}
