/*
 * Answers each UI reply by printing its action and parameters, then sending the same request back
 * through the hoster's result path, marked "<action> done".
 */
using System;

using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Example
{
    // Plays the Director's part: receives each UI reply and answers it with a result.
    public class DirectorSrv : IWebHosterSrv
    {
        public WebHoster Hoster { get; set; }

        public void OnReply(object sender, LoggerEventArgs e)
        {
            // The payload must be a JsonRequest; any other Data type makes this cast throw.
            var request = (JsonRequest)e.ResultItem.Data;
            Console.WriteLine($"UI reply: Action={request.Action} Parameters={request.Parameters}");

            var result = new LogItem();
            result.Data = request;
            result.DataType = typeof(JsonRequest);
            result.LogMessage = $"{request.Action} done";

            // Hoster must already be assigned, as Program does, or this call throws.
            Hoster.OnDirectorResult(this, new LoggerEventArgs(result));
        }
    }
}
