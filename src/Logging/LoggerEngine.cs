/*
 * Implements every ILogger level by passing a fixed label to one private writer, which prints a
 * single line tagged with the logger's name to standard output.
 */
namespace IXVEVO.Vision.Utils.Logging
{
    public class LoggerEngine : ILogger
    {
        /// <summary>
        /// Set once at construction and printed in every line.
        /// </summary>
        private readonly string _name;

        public LoggerEngine(string name)
        {
            _name = name;
        }

        public void Console(int code, string message)
        {
            Write("CONSOLE", code, message);
        }

        public void Critical(int code, string message)
        {
            Write("CRITICAL", code, message);
        }

        public void Error(int code, string message)
        {
            Write("ERROR", code, message);
        }

        /// <summary>
        /// Labels do not always match method names: Warn prints WARNING, and the Dbg methods print
        /// DEBUG1 to DEBUG3.
        /// </summary>
        public void Warn(int code, string message)
        {
            Write("WARNING", code, message);
        }

        public void Notify(int code, string message)
        {
            Write("NOTIFY", code, message);
        }

        public void Normal(int code, string message)
        {
            Write("NORMAL", code, message);
        }

        public void Test1(int code, string message)
        {
            Write("TEST1", code, message);
        }

        public void Test2(int code, string message)
        {
            Write("TEST2", code, message);
        }

        public void Test3(int code, string message)
        {
            Write("TEST3", code, message);
        }

        public void Dbg1(int code, string message)
        {
            Write("DEBUG1", code, message);
        }

        public void Dbg2(int code, string message)
        {
            Write("DEBUG2", code, message);
        }

        public void Dbg3(int code, string message)
        {
            Write("DEBUG3", code, message);
        }

        /// <summary>
        /// Formats as "[LEVEL] code name: message"; for example, a logger named Hub calling
        /// Error(7, "x") prints "[ERROR] 7 Hub: x".
        /// </summary>
        private void Write(string level, int code, string message)
        {
            // Written fully qualified because the class's own Console method would otherwise hide
            // the type; going through Console.Out means a Console.SetOut redirection also captures
            // these lines.
            System.Console.Out.WriteLine($"[{level}] {code} {_name}: {message}");
        }
    }
}
