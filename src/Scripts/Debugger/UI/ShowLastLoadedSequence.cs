/*
 * Debug label that shows the last loaded sequence name and difficulty, rewritten on each
 * SequenceLoaded event. Its parent object is held in a static field so the static Enable and
 * Disable can show or hide it, and Enable also rewrites the text at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowLastLoadedSequence : MonoBehaviour
{
    public static bool s_enabled = false;
    private void Awake()
    {
        GOinstance = this.transform.parent.gameObject;
        if (!s_enabled) GOinstance.SetActive(false);

        SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, OnLoadedSequence, false);
    }

    private void OnDestroy()
    {
        GOinstance = null;
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, OnLoadedSequence);
    }

    public static void Enable()
    {
        s_enabled = true;
        if (GOinstance != null)
        {
            GOinstance.SetActive(true);
            GOinstance.GetComponentInChildren<ShowLastLoadedSequence>(true).OnLoadedSequence();
        }
    }

    public static void Disable()
    {
        s_enabled = false;
        if (GOinstance != null)
        {
            GOinstance.SetActive(false);
        }
    }

    private void OnLoadedSequence()
    {
        GetComponent<Text>().text = "Sequence: " + SequenceMNG.LastLoadedSequenceName + " - Difficulty: " + SequenceMNG.Instance.SequenceDifficultyMode.ToString();
    }

    /// <summary>
    /// Tracks one label; a later Awake replaces it and any OnDestroy clears it.
    /// </summary>
    static GameObject GOinstance = null;
}
