using UnityEngine;

// A scene that plays its own sequence from the editor (SSHEditorLauncher) is this launcher; while one is present the match runs in editor play-test mode.
public class SCEditorLauncher : MonoBehaviour
{
    public static SCEditorLauncher Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
