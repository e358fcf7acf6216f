// Stand-in for UnityEngine.Debug (Unity engine): logging to the console.
using System;

namespace UnityEngine
{
    /// <summary>Logs to standard output, errors and warnings to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) {
            Console.Error.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message);
            string st = exception.StackTrace;
            if (st != null) Console.Error.WriteLine(st.Split('\n')[0].TrimEnd());
        }
    }
}
