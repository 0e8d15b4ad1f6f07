/*
 * Trigger zones that latch a static flag when the ball enters a top or bottom corner. The flags
 * are shared by every instance, and both are cleared together when a retry is launched or a
 * sequence is loaded.
 */
using Telvano.SS;
using UnityEngine;

public class CornerDetection : MonoBehaviour
{
    public enum CornerTypes
    {
        TOP,    // Top Corner
        BOTTOM  // Bottom corner
    }

    public static bool TopCorner { get; private set; }
    public static bool BottomCorner { get; private set; }

    public CornerTypes CornerType;

    void Start()
    {
        SCEvents.Subscribe(SCEvents.SCEventTypes.LaunchRetry, ResetCornerState, false);
        SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, ResetCornerState, false);
    }

    void OnTriggerEnter(Collider other)
    {
        // A flag stays set until the next reset, even after the ball leaves the zone.
        if (other.tag == "TAG_BALL")
        {
            if (CornerType == CornerTypes.TOP)
                TopCorner = true;
            if (CornerType == CornerTypes.BOTTOM)
                BottomCorner = true;
        }
    }

    void ResetCornerState()
    {
        TopCorner = false;
        BottomCorner = false;
    }

    private void OnDestroy()
    {
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.LaunchRetry, ResetCornerState);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, ResetCornerState);
    }
}
