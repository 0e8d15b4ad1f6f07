using UnityEngine;

namespace Telvano.TelvanoCore.Quality
{
    // The game's graphics quality: the level chosen for this device at start, the current mode, the target frame rate and the FPS label.
    public class QualitySystem : MonoBehaviour
    {
        const int DEFAULT_FPS = 30;

        static QualitySystem s_instance;

        GameObject m_fpsLabel;

        public static QualitySystem Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = FindObjectOfType<QualitySystem>();
                if (s_instance == null)
                {
                    GameObject go = new GameObject("QualitySystem");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<QualitySystem>();
                }
                return s_instance;
            }
        }

        public Quality CurrentQuality { get; private set; }
        public Mode CurrentMode { get; private set; }

        // A rough score of the device: its processor count.
        public int DevicePower { get; private set; }

        void Awake()
        {
            s_instance = this;
            DevicePower = System.Environment.ProcessorCount;
            CurrentMode = Mode.Cinematic;
            AutoConfigureQuality();
        }

        public void AutoConfigureQuality()
        {
            SetQuality(DevicePower >= 8 ? Quality.High : DevicePower >= 4 ? Quality.Medium : Quality.Low, CurrentMode);
            SetFPS(DEFAULT_FPS);
        }

        public void SetQuality(Quality quality, Mode mode)
        {
            CurrentQuality = quality;
            CurrentMode = mode;
        }

        public void SetMode(Mode mode)
        {
            CurrentMode = mode;
        }

        public void SetFPS(int fps)
        {
            Application.targetFrameRate = fps;
            QualitySettings.vSyncCount = 0;
        }

        // Shows or hides the frame-rate label.
        public void ShowFPS()
        {
            global::ShowFPS.s_enabled = !global::ShowFPS.s_enabled;
            if (m_fpsLabel == null)
            {
                global::ShowFPS label = FindObjectOfType<global::ShowFPS>();
                if (label != null)
                    m_fpsLabel = label.gameObject;
            }
            if (m_fpsLabel != null)
                m_fpsLabel.SetActive(global::ShowFPS.s_enabled);
        }
    }
}
