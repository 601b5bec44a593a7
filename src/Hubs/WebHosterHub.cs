/*
 * SignalR hub that relays director messages to every connected UI client and routes UI replies
 * back. SendMessage and each FromDirector method log their string argument and broadcast it.
 * SendMessage uses the client method name ReceiveMessage; each FromDirector method uses its own
 * name. ToDirectorReply deserializes a JSON request. LOGOUT actions are written to this hub's
 * logger, and any other action is wrapped in a LogItem and handed to the injected IWebHosterSrv.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Hubs
{
    public class WebHosterHub : Hub
    {
        /// <summary>
        /// Resolved by dependency injection; WebHoster registers its instance as a singleton, so
        /// every hub instance SignalR creates receives that same service.
        /// </summary>
        private readonly IWebHosterSrv _webHosterSrv;
        private LoggerEventSvc logEventSndr;

        /// <summary>
        /// The logger name is the namespace of RtnCDnaRestSvr followed by ".Hubs".
        /// </summary>
        private ILogger LogOut = new LoggerEngine(typeof(RtnCDnaRestSvr).Namespace + ".Hubs");

        public WebHosterHub(IWebHosterSrv webHosterSrv)
        {
            _webHosterSrv = webHosterSrv;
            logEventSndr = new LoggerEventSvc();
        }

        public async Task SendMessage(string message)
        {
            // Event ids add a level offset to RtnCDnaRestSvr.Code; here 800000 + 4000 = 804000.
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering SendMessage()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI message for test: {message}");

            // Clients.All includes the caller, so the sender receives its own message as well.
            await Clients.All.SendAsync("ReceiveMessage", message);
        }

        public async Task FromDirectorResult(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorResult()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI RESULT message: {message}");

            await Clients.All.SendAsync("FromDirectorResult", message);
        }

        public async Task FromDirectorNotify(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorNotify()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI NOTIFY message: {message}");

            await Clients.All.SendAsync("FromDirectorNotify", message);
        }

        public async Task FromDirectorError(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorError()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI ERROR message: {message}");

            await Clients.All.SendAsync("FromDirectorError", message);
        }

        public async Task FromDirectorWarning(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorWarning()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI WARNING message: {message}");

            await Clients.All.SendAsync("FromDirectorWarning", message);
        }

        public async Task FromDirectorCritical(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorCritical()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI CRITICAL message: {message}");

            await Clients.All.SendAsync("FromDirectorCritical", message);
        }

        public async Task FromDirectorPercentageUpdate(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering FromDirectorPercentageUpdate()");
            LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Sending UI PERCENTAGE message: {message}");

            await Clients.All.SendAsync("FromDirectorPercentageUpdate", message);
        }

        public async Task ToDirectorReply(string message)
        {
            LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, "Entering ToDirectorReply()");

            var jsonRequest = JsonConvert.DeserializeObject<JsonRequest>(message);

            // Logging actions are handled here and stop; only other actions reach the service.
            if (!LogOutByMessageReply(jsonRequest))
            {
                var logItem = new LogItem();
                logItem.Data = jsonRequest;
                logItem.DataType = typeof(JsonRequest);

                // The hub itself is passed as the sender, and the request object travels as the
                // LogItem's Data, with DataType recording its type for the receiver.
                _webHosterSrv.OnReply(this, new LoggerEventArgs(logItem));
            }
        }

        /// <summary>
        /// Maps a LOGOUT action to the logger level of the same name and returns true when it
        /// matched. The parameters are logged with that level's offset; for example, LOGOUT_ERROR
        /// logs with id 900000 + 4000 = 904000. The three TEST actions share 400000, and the three
        /// DEBUG actions share 800000. An unknown or null action matches no case and returns false.
        /// </summary>
        private bool LogOutByMessageReply(JsonRequest message)
        {
            bool retVal = false;

            switch (message.Action)
            {
                case "LOGOUT_CONSOLE":
                    retVal = true;
                    LogOut.Console(200000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_CRITICAL":
                    retVal = true;
                    LogOut.Critical(300000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_ERROR":
                    retVal = true;
                    LogOut.Error(900000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_WARNING":
                    retVal = true;
                    LogOut.Warn(600000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_NOTIFY":
                    retVal = true;
                    LogOut.Notify(700000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_NORMAL":
                    retVal = true;
                    LogOut.Normal(500000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_TEST1":
                    retVal = true;
                    LogOut.Test1(400000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_TEST2":
                    retVal = true;
                    LogOut.Test2(400000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_TEST3":
                    retVal = true;
                    LogOut.Test3(400000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_DEBUG1":
                    retVal = true;
                    LogOut.Dbg1(800000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_DEBUG2":
                    retVal = true;
                    LogOut.Dbg2(800000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;

                case "LOGOUT_DEBUG3":
                    retVal = true;
                    LogOut.Dbg3(800000 + RtnCDnaRestSvr.Code, $"Logging from UI: {message.Parameters}");
                    break;
            }

            return retVal;
        }
    }
}
