/*
 * Wraps BestHTTP requests as UniRx observables. Get and Post wrap a Request coroutine with
 * Observable.FromCoroutine, so nothing is sent until someone subscribes, and each subscription
 * sends its own request. Request adds form fields and headers, waits for completion, and emits
 * exactly one HTTPResult before completing, without calling OnError. A status below 400 puts the
 * body in Data. A status of 400 or more puts the body in Message with that status. Errors, aborts,
 * timeouts and other states give ResultCode -1 with a fixed message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UniRx;
using UnityEngine;

public class HTTPResult
{
    public static HTTPResult Instance()
    {
        // ResultCode -1 marks a failure with no HTTP status; Request overwrites it on every
        // finished request.
        return new HTTPResult {Data = null, Message = "", ResultCode = -1};
    }

    public string Data { get; set; }
    public string Message { get; set; }
    public int ResultCode { get; set; }
}

public class HTTPClient
{
    public static UniRx.IObservable<HTTPResult> Get(Uri uri)
    {
        return Observable.FromCoroutine<HTTPResult>(obs => Request(obs, uri, HTTPMethods.Get, null));
    }

    public static UniRx.IObservable<HTTPResult> Get(string uri, Dictionary<string, string> header)
    {
        // Backslashes become forward slashes before Uri parsing, so "a\b" is requested as "a/b".
        string path = uri.Replace("\\", "/");
        var requestUri = new Uri(path);
        return Observable.FromCoroutine<HTTPResult>(obs => Request(obs, requestUri, HTTPMethods.Get, null, header));
    }

    public static UniRx.IObservable<HTTPResult> Post(string uri, Dictionary<string, string> values,
        Dictionary<string, string> data = null)
    {
        // The optional second dictionary in Post is used as request headers, not as body data.
        return Observable.FromCoroutine<HTTPResult>(obs => Request(obs, new Uri(uri), HTTPMethods.Post, values, data));
    }

    private static IEnumerator Request(UniRx.IObserver<HTTPResult> observer, Uri uri, HTTPMethods methods,
        Dictionary<string, string> values, Dictionary<string, string> data = null)
    {
        // This logs the header dictionary, which may be null.
        Debug.Log(data);
        var request = new HTTPRequest(uri, methods);
        if (values != null)
        {
            foreach (var pair in values)
            {
                request.AddField(pair.Key, pair.Value);
            }
        }

        if (data != null)
        {
            foreach (var pair in data)
            {
                request.SetHeader(pair.Key, pair.Value);
            }
        }

        // Request and connect timeouts are both 10 seconds, fixed here for every call.
        request.Timeout = TimeSpan.FromSeconds(10);
        request.ConnectTimeout = TimeSpan.FromSeconds(10);
        request.Send();
        // Yielding the request suspends the coroutine until BestHTTP reports it done.
        yield return request;

        // 結果の取得
        var result = HTTPResult.Instance();
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                var res = request.Response;
                // エラーレスポンス
                if (res.StatusCode >= 400)
                {
                    result.Message = request.Response.DataAsText;
                    result.ResultCode = res.StatusCode;
                }
                else
                {
                    result.Data = res.DataAsText;
                    result.ResultCode = res.StatusCode;
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
            case HTTPRequestStates.Aborted:
                result.Message = "HTTP接続エラー";
                result.ResultCode = -1;
                break;

            // Connecting to the server timed out.
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                result.Message = "HTTPタイムアウト";
                result.ResultCode = -1;
                break;
            // default
            default:
                result.Message = "HTTP謎エラー";
                result.ResultCode = -1;
                break;
        }
        // This is the only emission, so subscribers always get one value and then completion.
        observer.OnNext(result);
        observer.OnCompleted();
    }
}
