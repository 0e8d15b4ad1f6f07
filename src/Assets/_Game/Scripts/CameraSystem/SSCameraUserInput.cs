/*
 * Lets a single-finger or mouse horizontal drag swing the shared camera yaw around its base yaw.
 * On press it records the starting yaw and x position. While held, it turns the drag distance into
 * up to dragAmount degrees, adds it to that yaw, and clamps the result around BaseYaw. On release
 * it reactivates the ball's swipe-start collider and clears the ball's cancelled-swipe flag. Start
 * must run before DoUpdate.
 */
using UnityEngine;
using Telvano.SS.Ball;

namespace Telvano.SS.CameraSystem
{
    public class SSCameraUserInput : MonoBehaviour
    {
        public bool InvertControl = true;
        public float dragAmount = 30f;

        public float startX;
        public float currentX;
        public float displacementX;

        private float angleY;

        private Transform m_touchLancher;

        int layerMaskTouchTrigger;

        private void Start()
        {
            m_touchLancher = BallController.Instance.transform.Find("SwipeInitCollider");

            layerMaskTouchTrigger = 1 << LayerMask.NameToLayer(TAGS.LAYER_TOUCH_INIT);
        }

        public void DoUpdate()
        {
            // A drag starts only with fewer than two touches, so a pinch does not also turn the
            // camera, and not after a cancelled swipe.
            if (Input.GetMouseButtonDown(0) && Input.touchCount < 2 && !BallController.Instance.WasLastSwipeCancelled)
            {
                angleY = SSCamera.Instance.CurrentYaw;
                // x is normalized so the left edge is -1 and the right edge +1; for example, x 540
                // on a 1080-wide screen gives 0.
                currentX = Mathf.Clamp(Input.mousePosition.x / Screen.width * 2 - 1, -1.0f, 1f);
                startX = Input.mousePosition.x / Screen.width * 2 - 1;
            }

            if (Input.GetMouseButton(0) && Input.touchCount < 2 && !BallController.Instance.WasLastSwipeCancelled)
            {
                currentX = Mathf.Clamp(Input.mousePosition.x / Screen.width * 2 - 1, -1.0f, 1f);
                displacementX = currentX - startX;

                if (InvertControl)
                {
                    displacementX *= -1;
                }

                float target = RMath.Remap(displacementX, -1, 1, -dragAmount, dragAmount);
                // The offset is added to the yaw captured at press, not to the live yaw, so
                // holding still doesn't keep turning.
                target += angleY;
                target = ClampAngle(target, SSCamera.Instance.BaseYaw - dragAmount, SSCamera.Instance.BaseYaw + dragAmount);

                SSCamera.Instance.CurrentYaw = target;
            }

            if (Input.GetMouseButtonUp(0))
            {
                displacementX = 0;
                m_touchLancher.gameObject.SetActive(true);

                BallController.Instance.WasLastSwipeCancelled = false;
            }
        }

        /// <summary>
        /// Wraps the angle by 360° once toward the range before clamping, so the clamp works when
        /// limits straddle 0. For example, (350, -30, 30) becomes -10 and is kept. Still outside,
        /// it returns the nearer limit by angular distance: (10, 150, 210) wraps to 370, and 150 is
        /// 140° away versus 160°, so it returns 150.
        /// </summary>
        private static float ClampAngle(float angle, float min, float max)
        {
            if (min < 0 && max > 0 && (angle > max || angle < min))
            {
                angle -= 360;
                if (angle > max || angle < min)
                {
                    if (Mathf.Abs(Mathf.DeltaAngle(angle, min)) < Mathf.Abs(Mathf.DeltaAngle(angle, max)))
                        return min;
                    else
                        return max;
                }
            }
            else if (min > 0 && (angle > max || angle < min))
            {
                angle += 360;
                if (angle > max || angle < min)
                {
                    if (Mathf.Abs(Mathf.DeltaAngle(angle, min)) < Mathf.Abs(Mathf.DeltaAngle(angle, max)))
                        return min;
                    else
                        return max;
                }
            }

            if (angle < min)
                return min;

            if (angle > max)
                return max;

            return angle;
        }
    }
}
