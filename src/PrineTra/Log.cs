using System;

namespace PrineTra
{
    public enum LogSeverity
    {
        Debug,
        Error
    }

    /// <summary>
    /// Writes one line per message to the console, with the time and the severity.
    /// </summary>
    public class Log
    {
        public static Log Instance { get; } = new Log();

        public void log(string message, LogSeverity severity)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + severity + ": " + message);
        }
    }
}
