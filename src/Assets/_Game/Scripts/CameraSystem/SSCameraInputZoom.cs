/*
 * Turns a two-finger pinch into changes of the shared SSCamera zoom, and resizes the ball's
 * swipe-start collider to match the zoom. Start looks up that collider child and the camera
 * singleton, so it must run before DoUpdate, which something else calls. While a replay is on or
 * playing, DoUpdate changes nothing.
 */
using Telvano.SS.Ball;
using UnityEngine;

namespace Telvano.SS.CameraSystem
{
    public class SSCameraInputZoom : MonoBehaviour
    {
        public float Speed = 10f;
        public bool InvertDirection;

        public AnimationCurve PitchByDistance;
        public AnimationCurve HeightByDistance;
        public AnimationCurve FovByPitch;

        private SSCamera m_Camera;

        private Transform m_touchLancher;
        /// <summary>
        /// Sign of the zoom step: with the default -1, spreading the fingers lowers CurrentZoom;
        /// InvertDirection flips this.
        /// </summary>
        private int m_invert = -1;

        private void Start()
        {
            m_touchLancher = BallController.Instance.transform.Find("SwipeInitCollider");
            m_Camera = SSCamera.Instance;

            if (InvertDirection) {
                m_invert = 1;
            }
        }

        public void DoUpdate()
        {
            if (!ReplayMNG.Instance.ReplayOn && !ReplayMNG.Instance.Playing)
            {
                if (Input.touchCount == 2)
                {
                    Touch t1 = Input.GetTouch(0);
                    Touch t2 = Input.GetTouch(1);

                    if (t1.phase == TouchPhase.Moved && t2.phase == TouchPhase.Moved)
                    {

                        // Finger gaps are measured in screen widths, so the zoom step is the same
                        // on any resolution. For example, if the gap grows from 0.30 to 0.35
                        // widths, then with Speed 10, a 0.016 s frame and m_invert -1, zoom
                        // changes by -0.008 before clamping.
                        float dist = (t1.position - t2.position).magnitude / Screen.width;
                        float prevDist = ((t1.position - t1.deltaPosition) - (t2.position - t2.deltaPosition)).magnitude / Screen.width;

                        float diff = dist - prevDist;

                        m_Camera.CurrentZoom += Time.unscaledDeltaTime * diff * m_invert * Speed;
                        m_Camera.CurrentZoom = Mathf.Clamp(m_Camera.CurrentZoom, m_Camera.MinZoom, m_Camera.MaxZoom);
                        m_Camera.UpdateSavedZoom();
                    }
                }

                // The scale follows the zoom even when there is no pinch, so the collider size
                // always matches the current zoom.
                float s = RMath.RemapClamped(m_Camera.CurrentZoom, m_Camera.MinZoom, m_Camera.MaxZoom, 0.45f, 1.33f);
                m_touchLancher.localScale = Vector3.one * s;
            }

        }

    }
}
