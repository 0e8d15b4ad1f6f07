using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// Game values the server may override: each title data key sets the public static field of that name.
public class PlayfabValues
{
    public void SetGameConfig(Type valuesType, Dictionary<string, string> titleData)
    {
        foreach (KeyValuePair<string, string> entry in titleData)
        {
            FieldInfo field = valuesType.GetField(entry.Key, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field == null || field.IsLiteral)
                continue;
            try
            {
                field.SetValue(null, Convert.ChangeType(entry.Value, field.FieldType, CultureInfo.InvariantCulture));
            }
            catch (FormatException)
            {
                Debug.LogError("Title data " + entry.Key + " is not a " + field.FieldType.Name + ": " + entry.Value);
            }
        }
    }
}
