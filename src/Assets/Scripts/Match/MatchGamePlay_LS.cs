using UnityEngine;

// The root of the MatchGamePlay scene: the ball, the goalkeeper, the sequence, the cut-scenes and the core fade hang from it.
public class MatchGamePlay_LS : MonoBehaviour
{
    public static MatchGamePlay_LS Instance { get; private set; }

    public GameObject GoalTrigger;

    void Awake()
    {
        Instance = this;
    }
}
