/*
 * Raises Reply with itself as sender; when nobody has subscribed, nothing happens.
 */
namespace IXVEVO.Vision.Utils.Logging
{
    public class LoggerEventSvc
    {
        public event LoggerEventHandler Reply;

        public void OnReply(LoggerEventArgs e)
        {
            Reply?.Invoke(this, e);
        }
    }
}
