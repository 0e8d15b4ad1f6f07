/*
 * An asset edited in the inspector that lists named test devices and answers whether a given
 * device id is among them.
 */
using System;
using System.Collections.Generic; 
using UnityEngine;

[CreateAssetMenu(fileName = "TestingDevices", menuName = "TELVANO Testing/Testing Devices Data Model", order = 1)]
public class TestingDevicesDataModel : ScriptableObject 
{
    [System.Serializable]
    public class TestingDevice
    {
        public string Name;
        public string Id;
    }

    public List<TestingDevice> Devices;

    /// <summary>
    /// Scans the list in order with ordinal case-insensitive matching, so "ABC" and "abc" count as
    /// the same device.
    /// </summary>
    public bool IsTestingDevice (string deviceId)
    {
        foreach (TestingDevice device in Devices){
            if (device.Id.Equals(deviceId, StringComparison.OrdinalIgnoreCase)){
                return true;
            }
        }

        return false;
    }
}
