/*
 * Shows the standard fight's value on a child Slider that eases toward the latest reported value.
 * Init must run before the first Update, because Update reads the slider found by SetReferences.
 * Init also subscribes to the MinigameFightStandard on a parent, and OnDestroy removes those
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SCCoreFightMiniGameStandardGUI : MonoBehaviour
{
    Slider m_slider;
    MinigameFightStandard m_minigame;

    /// <summary>
    /// -1 means no value yet, so the first report after a start or finish sets the slider directly
    /// instead of easing from its old position.
    /// </summary>
    float m_value = -1.0f;

    public void Init()
    {
        SetReferences();

        m_minigame = GetComponentInParent<MinigameFightStandard>();

        if (m_minigame)
        {
            m_minigame.OnCurrentValueChanged += OnCurrentValueUpdated;
            m_minigame.OnGameStarted += OnGameStarted;
            m_minigame.OnGameFinished += OnGameFinished;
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
        m_slider = transform.Find("Slider").GetComponent<Slider>();
    }

    void Update()
    {
        // Closes 4 × deltaTime of the remaining gap each frame, about 6.7% per frame at 60 fps.
        m_slider.value = Mathf.Lerp(m_slider.value, m_value, Time.deltaTime * 4);
    }

    void OnCurrentValueUpdated(float value)
    {
        if (m_value < 0)
        {
            m_slider.value = value;
        }

        m_value = value;
    }

    void OnGameStarted()
    {
        m_slider.gameObject.SetActive(true);
    }

    void OnGameFinished()
    {
        m_value = -1;
        m_slider.gameObject.SetActive(false);
    }
}
