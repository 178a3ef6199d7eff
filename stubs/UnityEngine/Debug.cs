// Stand-in for Unity's engine (UnityEngine): Debug logging. Not the real engine; plain and small.
using System;

namespace UnityEngine
{
    // Log lines go to standard error, so the program's own output stays clean.
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
