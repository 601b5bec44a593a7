/*
 * Declares twelve logging calls, one per severity, test or debug level, each taking a numeric code
 * and a message; LoggerEngine implements every one by printing a labelled line.
 */
namespace IXVEVO.Vision.Utils.Logging
{
    public interface ILogger
    {
        void Console(int code, string message);
        void Critical(int code, string message);
        void Error(int code, string message);
        void Warn(int code, string message);
        void Notify(int code, string message);
        void Normal(int code, string message);
        void Test1(int code, string message);
        void Test2(int code, string message);
        void Test3(int code, string message);
        void Dbg1(int code, string message);
        void Dbg2(int code, string message);
        void Dbg3(int code, string message);
    }
}
