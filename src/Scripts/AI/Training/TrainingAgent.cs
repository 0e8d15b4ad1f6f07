using UnityEngine;

namespace Telvano.SS.AI
{
    // Marks the training player: while one is in the scene the match AI (chasers, interceptions) stays off.
    public class TrainingAgent : MonoBehaviour
    {
        private static TrainingAgent s_instance;

        public static TrainingAgent Instance
        {
            get { return s_instance != null && s_instance.gameObject.scene.isLoaded ? s_instance : null; }
        }

        void Awake()
        {
            s_instance = this;
        }
    }
}
