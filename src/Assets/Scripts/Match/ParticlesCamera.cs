using UnityEngine;

// The camera that draws the UI particles (the level-end stars); it is off until a popup needs it.
[RequireComponent(typeof(Camera))]
public class ParticlesCamera : MonoBehaviour
{
    static ParticlesCamera s_instance;

    void Awake()
    {
        s_instance = this;
    }

    public static void Enable()
    {
        if (s_instance != null)
            s_instance.GetComponent<Camera>().enabled = true;
    }
}
