using System.Collections.Concurrent;

using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Tests
{
    // Plays the Director: keeps every reply that the library hands it.
    public class DirectorSrv : IWebHosterSrv
    {
        public ConcurrentQueue<LoggerEventArgs> Replies { get; } = new ConcurrentQueue<LoggerEventArgs>();

        public void OnReply(object sender, LoggerEventArgs e)
        {
            Replies.Enqueue(e);
        }
    }
}
