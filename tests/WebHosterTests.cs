/*
 * InitializeAsync starts the host in the background and returns only once its port accepts TCP
 * connections, so every test meets a listening server. DisposeAsync cancels the shared token,
 * awaits the run and disposes the hoster last. xUnit builds a new instance for each test, so the
 * recording director's reply queue starts empty every time. Pushes are checked by registering a
 * one-shot receiver before triggering them and waiting under a ten-second limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using Xunit;

using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Tests
{
    // Each test starts a real WebHoster on a free loopback port; SignalR clients play the UIs.
    public class WebHosterTests : IAsyncLifetime
    {
        /// <summary>
        /// Upper bound on waits for pushed messages; when it expires, WaitAsync throws
        /// TimeoutException and the test fails.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly DirectorSrv _director = new DirectorSrv();
        /// <summary>
        /// Cancelled in DisposeAsync to end the background RunAsync.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private WebHoster _hoster;
        private Task _run;
        private string _url;

        public async Task InitializeAsync()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the host
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _url = $"http://127.0.0.1:{port}";
            // These are process-wide variables set before the hoster is built; the Swagger test
            // depends on the Development environment.
            Environment.SetEnvironmentVariable("ASPNETCORE_URLS", _url);
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Development");
            _hoster = new WebHoster(_director);
            // Not awaited here; kept so DisposeAsync can stop it and await it.
            _run = _hoster.RunAsync(_cts.Token);

            // Polls every 100 ms: the filter retries failures on attempts 0 to 99, so a failure on
            // attempt 100 propagates and setup fails after about ten seconds.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var client = new TcpClient())
                        await client.ConnectAsync(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException) when (attempt < 100)
                {
                    await Task.Delay(100);
                }
            }
        }

        public async Task DisposeAsync()
        {
            _cts.Cancel();
            // Awaiting first means the hoster is disposed only after its run has ended, and any
            // exception from the run surfaces here.
            await _run;
            _hoster.Dispose();
        }

        private async Task<HubConnection> ConnectAsync()
        {
            var ui = new HubConnectionBuilder().WithUrl(_url + "/signalr").Build();
            await ui.StartAsync();
            return ui;
        }

        private static Task<string> Receive(HubConnection ui, string method)
        {
            // Continuations run asynchronously, so the test does not resume inline inside the
            // SignalR receive callback.
            var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult keeps the first message and ignores later ones with the same name.
            ui.On<string>(method, message => received.TrySetResult(message));
            return received.Task;
        }

        [Fact]
        public async Task HostStartsAndASecondRunReturnsAtOnce()
        {
            await using (var ui = await ConnectAsync())
                Assert.Equal(HubConnectionState.Connected, ui.State);

            // A second RunAsync while the first is running must return an already completed task,
            // and the first run must still be going.
            Assert.True(_hoster.RunAsync().IsCompleted);
            Assert.False(_run.IsCompleted);
        }

        [Fact]
        public async Task DirectorEventsReachEveryUi()
        {
            // Each hoster push method is paired with the client method it is expected to call on
            // every UI.
            var pushes = new Dictionary<string, Action<object, LoggerEventArgs>>
            {
                { "FromDirectorNotify", _hoster.OnDirectorNotify },
                { "FromDirectorResult", _hoster.OnDirectorResult },
                { "FromDirectorError", _hoster.OnDirectorError },
                { "FromDirectorWarning", _hoster.OnDirectorWarning },
                { "FromDirectorCritical", _hoster.OnDirectorCritical },
                { "FromDirectorPercentageUpdate", _hoster.OnDirectorPercentageUpdate },
            };

            await using (var ui1 = await ConnectAsync())
            await using (var ui2 = await ConnectAsync())
            {
                foreach (var push in pushes)
                {
                    // Receivers are registered on both UIs before the push fires; a distinct
                    // method name each round keeps the rounds' handlers apart.
                    var received = new[] { Receive(ui1, push.Key), Receive(ui2, push.Key) };
                    push.Value(this, new LoggerEventArgs(new LogItem { LogMessage = push.Key + " event" }));

                    // Each pushed payload is JSON whose ResultItem.LogMessage must echo the text
                    // that was sent.
                    foreach (var message in await Task.WhenAll(received).WaitAsync(Timeout))
                        Assert.Equal(push.Key + " event", (string)JObject.Parse(message)["ResultItem"]["LogMessage"]);
                }
            }

            // A hoster that was never run must accept a push without throwing.
            using (var notStarted = new WebHoster(_director))
                Assert.Null(Record.Exception(() => notStarted.OnDirectorNotify(this, new LoggerEventArgs(new LogItem { LogMessage = "early" }))));
        }

        [Fact]
        public async Task UiMessageIsRelayedToAllUis()
        {
            await using (var ui1 = await ConnectAsync())
            await using (var ui2 = await ConnectAsync())
            {
                var received = new[] { Receive(ui1, "ReceiveMessage"), Receive(ui2, "ReceiveMessage") };
                // SendMessage is expected to reach every connected UI as ReceiveMessage, the
                // sender included.
                await ui1.InvokeAsync("SendMessage", "hello");

                Assert.Equal(new[] { "hello", "hello" }, await Task.WhenAll(received).WaitAsync(Timeout));
            }
        }

        [Fact]
        public async Task UiReplyReachesTheDirector()
        {
            await using (var ui = await ConnectAsync())
                await ui.InvokeAsync("ToDirectorReply", "{\"Action\":\"START\",\"Parameters\":\"p1\"}");

            // The reply must already be queued when the invoke returns, and the JSON text must
            // arrive as a JsonRequest with DataType set.
            var reply = Assert.Single(_director.Replies).ResultItem;
            var request = Assert.IsType<JsonRequest>(reply.Data);
            Assert.Equal("START", request.Action);
            Assert.Equal("p1", request.Parameters);
            Assert.Equal(typeof(JsonRequest), reply.DataType);
        }

        [Fact]
        public async Task UiLogRequestIsWrittenToTheServerLogAndNotHandedOn()
        {
            var log = new StringWriter();
            var console = Console.Out;
            // Synchronized because server threads may write while the test runs; the original
            // writer is restored in finally even if the invoke throws.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                await using (var ui = await ConnectAsync())
                    await ui.InvokeAsync("ToDirectorReply", "{\"Action\":\"LOGOUT_ERROR\",\"Parameters\":\"disk full\"}");
            }
            finally
            {
                Console.SetOut(console);
            }

            // Expects one console line holding the ERROR label, that code and the UI text, and no
            // reply handed to the director.
            Assert.Contains(log.ToString().Split('\n'), line => line.Contains("ERROR") && line.Contains("904000") && line.Contains("Logging from UI: disk full"));
            Assert.Empty(_director.Replies);
        }

        [Fact]
        public void ReplyReachesEventSenderListenersOnce()
        {
            int calls = 0;
            using (var hoster = new WebHoster(_director))
            {
                // Listens on the hoster's EventSender; this hoster is never run.
                hoster.EventSender.Reply += (sender, e) => calls++;
                hoster.OnReply(null, new LoggerEventArgs(new LogItem { LogMessage = "x" }));
            }

            // One OnReply call must raise Reply exactly once.
            Assert.Equal(1, calls);
        }

        [Fact]
        public async Task SwaggerDocumentIsServedInDevelopment()
        {
            using (var http = new HttpClient())
            {
                var response = await http.GetAsync(_url + "/swagger/v1/swagger.json");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("AspNetCoreWebApi", await response.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task CorsAllowsOnlyTheUiOrigins()
        {
            using (var http = new HttpClient())
            {
                // The first origin must be allowed and the second refused.
                foreach (var origin in new[] { "http://localhost:4200", "http://elsewhere.test" })
                {
                    var preflight = new HttpRequestMessage(HttpMethod.Options, _url + "/signalr/negotiate");
                    preflight.Headers.Add("Origin", origin);
                    preflight.Headers.Add("Access-Control-Request-Method", "POST");
                    var response = await http.SendAsync(preflight);

                    bool allowed = response.Headers.TryGetValues("Access-Control-Allow-Origin", out var values);
                    // Allowed means the preflight response echoes the request's origin in
                    // Access-Control-Allow-Origin; a missing header counts as refused.
                    Assert.Equal(origin == "http://localhost:4200", allowed && values.Single() == origin);
                }
            }
        }
    }
}
