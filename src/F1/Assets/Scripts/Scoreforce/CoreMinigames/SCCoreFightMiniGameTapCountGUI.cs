/*
 * Shows the tap contest's net count in a child Text named TapCounter, refreshed on every value
 * report and every defender tap. Init subscribes to the MinigameFightTapCount on a parent,
 * including its tap events, whose subscribers the minigame's tap loops need in order to run.
 */
using UnityEngine;
using UnityEngine.UI;

public class SCCoreFightMiniGameTapCountGUI : MonoBehaviour
{
    Text m_text;
    MinigameFightTapCount m_minigame;

    /// <summary>
    /// This class never changes it from -1, so every call to OnCurrentValueUpdated rewrites the
    /// text with NumTaps and ignores the value passed in.
    /// </summary>
    float m_value = -1.0f;

    public void Init()
    {
        SetReferences();

        m_minigame = GetComponentInParent<MinigameFightTapCount>();

        if (m_minigame)
        {
            m_minigame.OnCurrentValueChanged += OnCurrentValueUpdated;
            m_minigame.OnGameStarted += OnGameStarted;
            m_minigame.OnGameFinished += OnGameFinished;
            // OnFirstTap is bound only here, so the tutorial's resume on the first tap depends on
            // this GUI being initialized.
            m_minigame.OnAttackerTap += m_minigame.OnFirstTap;
            m_minigame.OnDefenderTap += () => OnCurrentValueUpdated(0);
        }
        else
        {
            Debug.LogError("No se encontró ningún objecto con FightMinigameMNG.cs");
        }
    }

    void OnDestroy()
    {
        if (m_minigame)
        {
            m_minigame.OnCurrentValueChanged -= OnCurrentValueUpdated;
            m_minigame.OnGameStarted -= OnGameStarted;
            m_minigame.OnGameFinished -= OnGameFinished;
        }
    }

    public void SetReferences()
    {
        m_text = transform.Find("TapCounter").GetComponent<Text>();
    }

    void OnCurrentValueUpdated(float value)
    {
        if (m_value < 0)
        {
            m_text.text = m_minigame.NumTaps.ToString();
        }
    }

    void OnGameStarted()
    {
        m_text.gameObject.SetActive(true);
    }

    void OnGameFinished()
    {
        // The text is reset to TAP! before hiding, so it shows that text when next made visible
        // until a value report replaces it.
        m_text.text = "TAP!";
        m_text.gameObject.SetActive(false);
    }
}
