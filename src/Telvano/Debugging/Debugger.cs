using UnityEngine;

namespace Telvano.Debugging
{
    public static class Debugger
    {
        public static void Log(string category, string message, Object context = null)
        {
            Debug.Log(Format(category, message), context);
        }

        public static void LogWarning(string category, string message, Object context = null)
        {
            Debug.LogWarning(Format(category, message), context);
        }

        public static void LogError(string category, string message, Object context = null)
        {
            Debug.LogError(Format(category, message), context);
        }

        private static string Format(string category, string message)
        {
            return "[" + category + "] " + message;
        }
    }
}
