/*
 * Runs ObservableClient.Get through a loopback TCP listener set as HttpClient's default proxy, so
 * each request line carries an absolute URL whose path picks the reply. Run starts each call in a
 * coroutine on a new host object and steps the engine until it completes.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// ObservableClient.Get against a local listener that answers as the client's HTTP proxy.
[Collection("engine")]
public class ObservableClientTests
{
    /// <summary>
    /// Written by the listener's task and read by the test after each call.
    /// </summary>
    private static string LastPath;

    // Answers every request with the body that its path asks for.
    private static string StartProxy(Func<string, string> reply)
    {
        // Port 0 lets the system pick a free port, read back in the returned address.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                var buffer = new byte[8192];
                var read = await stream.ReadAsync(buffer, 0, buffer.Length);
                var target = Encoding.ASCII.GetString(buffer, 0, read).Split(' ')[1];
                LastPath = new Uri(target).PathAndQuery;
                var body = Encoding.UTF8.GetBytes(reply(LastPath));
                // Content-Length and Connection: close let the client finish reading without
                // chunked encoding.
                var head = $"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                await stream.WriteAsync(body);
            }
        });
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }

    private static UniRx.ObservableYieldInstruction<T> Run<T>(Func<UniRx.ObservableYieldInstruction<T>> call)
    {
        var done = false;
        var host = new GameObject("host").AddComponent<ApplicationSettings>();
        var api = call();
        // Wait yields the instruction and then sets done; RunUntil fails the test if done never
        // becomes true within its limit.
        host.StartCoroutine(Wait(api, () => done = true));
        Assert.True(EngineHost.RunUntil(() => done, 2000));
        return api;
    }

    private static IEnumerator Wait(IEnumerator e, Action then) { yield return e; then(); }

    [Fact]
    public void GetParsesTheReplyAndFailsOnAnErrorsObject()
    {
        EngineHost.Reset();
        // "/build" gets a build number; every other path gets an errors object.
        System.Net.Http.HttpClient.DefaultProxy = new WebProxy(StartProxy(path => path == "/build"
            ? "{\"build\":7}"
            : "{\"errors\":{\"message\":\"no such user\",\"code\":404}}"));

        var ok = Run(() => ObservableClient.Get<BuildResponse>("build"));
        Assert.False(ok.HasError);
        Assert.Equal(7, ok.Result.Build);

        var failed = Run(() => ObservableClient.Get<CommonResponse>("commons"));
        Assert.Equal("/commons", LastPath);
        Assert.True(failed.HasError);
        // The errors object yields an ApiException with code 404, even though the HTTP status is
        // 200.
        var error = Assert.IsType<ApiException>(failed.Error);
        Assert.Equal(404, error.error.Code);
    }
}
