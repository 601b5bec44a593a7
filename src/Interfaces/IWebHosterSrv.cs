/*
 * Receiver for UI replies that WebHosterHub forwards as LoggerEventArgs.
 */
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces
{
    public interface IWebHosterSrv
    {
        void OnReply(object sender, LoggerEventArgs e);
    }
}
