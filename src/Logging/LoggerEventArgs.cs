/*
 * Event data holding one LogItem, fixed at construction and read-only afterwards.
 */
using System;

namespace IXVEVO.Vision.Utils.Logging
{
    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs(LogItem resultItem)
        {
            ResultItem = resultItem;
        }

        public LogItem ResultItem { get; }
    }
}
