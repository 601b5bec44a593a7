/*
 * Hosts the ASP.NET Core web server in-process and relays logging events to the UI. RunAsync
 * builds the host once, keeps its SignalR hub context and runs it until cancelled. Each OnDirector
 * handler serializes its LoggerEventArgs to JSON and broadcasts it to all clients under a client
 * method name matching its own name. These handlers send nothing until RunAsync has set the hub
 * context. OnReply passes its args on to EventSender.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

using IXVEVO.Vision.Dirctr.DNA.RestSvr.Hubs;
using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr
{
    public sealed class WebHoster : IDisposable
    {
        /// <summary>
        /// Stays null until RunAsync, and is never reset, so a second RunAsync call builds nothing.
        /// </summary>
        private IHost _host;
        /// <summary>
        /// Lets the handlers broadcast from outside any hub call; it is null before RunAsync.
        /// </summary>
        private IHubContext<WebHosterHub> _hubContext;
        private IWebHosterSrv _webHosterSrv;
        private LoggerEventSvc logEventSndr;

        private ILogger LogOut = new LoggerEngine(typeof(RtnCDnaRestSvr).Namespace + ".WebHoster");

        public WebHoster(IWebHosterSrv webHosterSrv)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering WebHoster()");

            _webHosterSrv = webHosterSrv;
            logEventSndr = new LoggerEventSvc();
        }

        /// <summary>
        /// Replacing this changes which sender OnReply forwards to.
        /// </summary>
        public LoggerEventSvc EventSender
        {
            get { return logEventSndr; }
            set { logEventSndr = value; }
        }

        public void OnReply(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorReply()");
            LogOut.Dbg1(800000 + RtnCDnaRestSvr.Code, $"Reply message from UI is: {e.ResultItem.LogMessage}");

            logEventSndr.OnReply(e);
        }

        public void OnDirectorNotify(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorNotify()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            // Skipped before RunAsync. The send task is not awaited, so the handler returns
            // without waiting for delivery.
            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorNotify", JsonConvert.SerializeObject(e));
        }

        public void OnDirectorResult(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorResult()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorResult", JsonConvert.SerializeObject(e));
        }

        public void OnDirectorError(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorError()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorError", JsonConvert.SerializeObject(e));
        }

        public void OnDirectorWarning(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorWarning()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorWarning", JsonConvert.SerializeObject(e));
        }

        public void OnDirectorCritical(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorCritical()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorCritical", JsonConvert.SerializeObject(e));
        }

        public void OnDirectorPercentageUpdate(object sender, LoggerEventArgs e)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering OnDirectorPercentageUpdate()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Message is: {e.ResultItem.LogMessage}");

            if (_hubContext != null)
                _hubContext.Clients.All.SendAsync("FromDirectorPercentageUpdate", JsonConvert.SerializeObject(e));
        }

        public Task RunAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering RunAsync()");

            // Any later call returns a completed task at once and ignores its token, rather than
            // starting a second host.
            if (_host != null)
                return Task.CompletedTask;

            _host = CreateHostBuilder(null).Build();
            // The hub context is resolved before the host starts, so the handlers can broadcast as
            // soon as this method returns.
            _hubContext = _host.Services.GetRequiredService<IHubContext<WebHosterHub>>();
            return _host.RunAsync(cancellationToken);
        }

        public void Dispose()
        {
            // The host is disposed but the field keeps its value, so RunAsync will not build it
            // again afterwards.
            if (_host != null)
                _host.Dispose();
        }

        private IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => {
                    webBuilder.ConfigureServices(services => {
                        // Registers the caller's service instance as a singleton; WebHosterHub's
                        // constructor depends on it.
                        services.AddSingleton(_webHosterSrv);
                    });
                    // Startup adds controllers, CORS, SignalR, Swagger and the /signalr hub route
                    // on top of the registration above.
                    webBuilder.UseStartup<Startup>();
                });
        }
    }
}
