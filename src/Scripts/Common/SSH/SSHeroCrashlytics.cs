using System.Collections.Generic;
using UnityEngine;
using Firebase.Crashlytics;
using System;
using System.Linq;

public static class SSHeroCrashlytics
{
    #region Public Methods

    // Used when an exception is made, to register it
    public static void Log(System.Exception exception, string msg, params object[] values)
    {
        msg = FormatMsg(msg, values);
        Firebase.Crashlytics.Crashlytics.Log(msg);
        LogException(exception, msg);
    }

    // Used to register any other needed msg that is not an exception
    public static void LogMsg(string msg, params object[] values)
    {
        Firebase.Crashlytics.Crashlytics.Log(FormatMsg(msg, values));
    }


    // Used when an exception is made, to register it with a key and a value that will help in the debbuing
    public static void LogKey(System.Exception exception, string key, string value)
    {
        Firebase.Crashlytics.Crashlytics.SetCustomKey(key, value);
        LogException(exception, "[" + key + "] " + value);
    }


    // Used when an exception is made, to register it with multiple keys and values that will help in the debbuing
    public static void LogKeys<TKey, TValue>(System.Exception exception, Dictionary<TKey, TValue> pairs)
    {
        foreach (var pair in pairs)
        {
            // Every value is turned into a string, so a null value throws here before anything is
            // logged.
            Firebase.Crashlytics.Crashlytics.SetCustomKey(pair.Key.ToString(), pair.Value.ToString());
        }

        LogException(exception, pairs.ToString());
    }


    // Main log function that will be followed by the other log methods
    public static void LogException(System.Exception exception, string msg = null)
    {
        Firebase.Crashlytics.Crashlytics.LogException(exception);

        // The Unity console gets msg when one is given, and the exception's own message otherwise.
        Debug.LogError(msg ?? exception.Message);
    }


    // Function used when the user is being admitted in order to register it to a specific ID
    public static void LogID(string ID)
    {
        Firebase.Crashlytics.Crashlytics.SetUserId(ID);
        Debug.LogWarning("[CRASHLYTICS] New user ID: " + ID);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// With values, ("Save", 3, null) gives "[Save]\n[STATUS]:\n{3}\n{NULL!}". A params call with
    /// no values passes an empty array rather than null, so the header is still added.
    /// </summary>
    private static string FormatMsg(string msg, object[] values)
    {
        if (values != null)
        {
            msg = "[" + msg + "]\n[STATUS]:";

            msg = values.Aggregate(msg, (current, value) => current + "\n{" + (value ?? "NULL!") + "}");
        }

        return msg;
    }
    #endregion
}
