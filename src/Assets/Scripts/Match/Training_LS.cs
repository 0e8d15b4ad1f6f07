using UnityEngine;

// The root of the TrainingArt scene; while it is loaded the match is a training.
public class Training_LS : MonoBehaviour
{
    public static Training_LS Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
