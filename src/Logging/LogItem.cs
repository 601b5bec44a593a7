/*
 * Carries one event's payload, the payload's type and a message.
 */
using System;

namespace IXVEVO.Vision.Utils.Logging
{
    public class LogItem
    {
        public object Data { get; set; }
        public Type DataType { get; set; }
        public string LogMessage { get; set; }
    }
}
