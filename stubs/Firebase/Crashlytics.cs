// Stand-in for Firebase.Crashlytics (Firebase is not here): reports go to the log through UnityEngine.Debug.
using System;
using UnityEngine;

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message)
        {
            Debug.Log("[Crashlytics] " + message);
        }

        public static void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }

        public static void SetCustomKey(string key, string value)
        {
            Debug.Log("[Crashlytics] key " + key + " = " + value);
        }

        public static void SetUserId(string identifier)
        {
            Debug.Log("[Crashlytics] user " + identifier);
        }
    }
}
