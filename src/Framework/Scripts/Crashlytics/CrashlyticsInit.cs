using System;
using UnityEngine;

// Starts crash reporting and tells who waits for it; the Crashlytics stand-in needs no setup, so it is ready on Awake.
public class CrashlyticsInit : MonoBehaviour
{
    static CrashlyticsInit s_instance;

    public static CrashlyticsInit Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = FindObjectOfType<CrashlyticsInit>();
            return s_instance;
        }
    }

    public event Action OnInitializedEvent;

    public bool Initialized { get; private set; }

    void Awake()
    {
        Initialized = true;
        if (OnInitializedEvent != null)
            OnInitializedEvent();
    }
}
