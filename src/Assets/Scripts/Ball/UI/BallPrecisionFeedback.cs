/*
 * Eases this object's local scale toward m_targetScale in the Animate coroutine, with an optional
 * delay. It uses unscaled time, so it also runs while time is scaled down or paused. Show and Hide
 * have empty bodies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Telvano.SS.Ball
{
    public class BallPrecisionFeedback : MonoBehaviour
    {
        private Vector3 m_targetScale;
        bool lookToCamera = false;

        public void Show(float error, Vector3 pathEnd, SwipeMode swipeMode)
        {
        }

        IEnumerator Animate(float time, float delay = 0f)
        {
            if (delay > 0)
            {
                yield return new WaitForSecondsRealtime(delay);

            }
            Vector3 currentScale = this.transform.localScale;

            float t = 0;
            float startTime = Time.unscaledTime;
            // Between steps the coroutine waits the unscaled delta of the frame it started on.
            float updateFreq = Time.unscaledDeltaTime;

            while (t < 1)
            {
                transform.localScale = Vector3.Lerp(currentScale, m_targetScale, RMath.EasingOut_Sin(t));

                // t is updated after the lerp, so the last pass inside the loop uses t below 1.
                // For time 0.5, 0.25 s in gives t = 0.5.
                t = (Time.unscaledTime - startTime) / time;

                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
            }
            // This snaps to the exact target, since the loop stops before reaching it.
            transform.localScale = m_targetScale;
        }

        public void Hide()
        {
        }
    }
}
