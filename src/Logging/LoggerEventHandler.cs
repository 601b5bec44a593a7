/*
 * Handler signature for events that carry a LoggerEventArgs.
 */
namespace IXVEVO.Vision.Utils.Logging
{
    public delegate void LoggerEventHandler(object sender, LoggerEventArgs e);
}
