/*
 * Moves and turns this object toward a point built from a followed Target, blended toward the last
 * one or two transforms in TargetB. Every tuning value comes from the SSCamera singleton on each
 * DoUpdate. With no TargetB entries, the point is the target plus a global offset, and yaw follows
 * the target's heading. Otherwise the point is pulled toward those entries, and yaw aims from the
 * camera at it. Target and vel are saved and restored with ReplayMNG's state callbacks, and
 * unsubscribed on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.SS.CameraSystem
{
    public class SSCameraTarget : MonoBehaviour
    {
        public Transform Target;
        public Transform SavedTransform;
        public List<Transform> TargetB;
        public bool FixedHeight = true;

        #region INTERNAL

        private SSCamera Camera;
        public Vector3 vel;
        public Vector3 SavedVel;

        private Vector3 targetPos;
        private Quaternion targetRot;

        #endregion

        void Awake()
        {
            TargetB = new List<Transform>();
        }

        // Use this for initialization
        void Start()
        {
            Camera = SSCamera.Instance;

            ReplayMNG.Instance.OnSaveStateAllCallback += OnSaveCameraTargetState;
            ReplayMNG.Instance.OnRestoreStateAllCallback += OnRestoreCameraTargetState;
        }

        public void OnInit()
        {
            vel = Vector3.zero;
            // Clearing to null is allowed: DoUpdate replaces a null list with an empty one, so the
            // camera then follows Target alone.
            TargetB = null;
        }
        
        private void OnDestroy()
        {
            ReplayMNG.Instance.OnSaveStateAllCallback -= OnSaveCameraTargetState;
            ReplayMNG.Instance.OnRestoreStateAllCallback -= OnRestoreCameraTargetState;
        }

        public void DoUpdate()
        {
            if (Camera.Initialized && Target)
            {
                var angle = 0.0f;
               
                if (TargetB == null)
                {
                    TargetB = new List<Transform>();
                }

                if (TargetB.Count == 0)
                {
                    targetPos = Target.transform.position + Camera.Target_GlobalOffset;
                    var t = Target.transform.rotation;
                    var x = t.eulerAngles;
                    angle = x.y;
                }
                else
                {
                    var centerPosition = Vector3.zero;

                    if (TargetB.Count > 1)
                    {
                        // Only the last two entries are visited (indices Count-1 and Count-2).
                        // Their positions are summed and halved, and a null entry is skipped.
                        for (int i = TargetB.Count - 1; i >= TargetB.Count - 2; i--)
                        {
                            if (TargetB[i] != null)
                            {
                                centerPosition += TargetB[i].position;
                            }
                        }
                        centerPosition *= 0.5f;
                    }
                    else if(TargetB[0] != null)
                    {
                        centerPosition = TargetB[0].position;
                    }

                    targetPos = Vector3.Lerp(
                        Target.transform.position + Camera.Target_GlobalOffset,
                        centerPosition,
                        Camera.TargetPos_BlendFactor);

                    // Yaw here aims from the camera toward the blended point, not along the
                    // target's own heading.
                    var c = Quaternion.LookRotation(targetPos - Camera.transform.position);
                    var x = c.eulerAngles;
                    angle = x.y;
                }

                // FixedHeight pins the world height to Camera.Height; otherwise Height is added as
                // an offset above the computed point.
                if (FixedHeight)
                {
                    targetPos.y = Camera.Height;
                }
                else
                {
                    targetPos.y += Camera.Height;
                }
                // Each mask component chooses how far that axis follows: 0 keeps the current
                // coordinate and 1 takes the target's. For example, mask.y 0 freezes the height.
                targetPos.x = Mathf.Lerp(transform.position.x, targetPos.x, Camera.Target_MoveMask.x);
                targetPos.y = Mathf.Lerp(transform.position.y, targetPos.y, Camera.Target_MoveMask.y);
                targetPos.z = Mathf.Lerp(transform.position.z, targetPos.z, Camera.Target_MoveMask.z);

                // The step fraction is updateFreq times Target_LookAtSpeed; for example, 0.02 × 5
                // moves 10% of the remaining gap per call, easing in.
                transform.position = Vector3.Lerp(
                    transform.position,
                    targetPos,
                    Camera.updateFreq * Camera.Target_LookAtSpeed);

                // LerpAngle takes the short way around 360°, so yaw never swings the long way when
                // the heading crosses 0°.
                Camera.CurrentYaw = Mathf.LerpAngle(Camera.CurrentYaw, angle, Camera.SnapToTargetYawFactor);
                targetRot = Quaternion.Euler(Camera.BasePitch, Camera.CurrentYaw, 0);
                transform.rotation = Quaternion.Slerp(
                    transform.rotation,
                    targetRot,
                    Camera.updateFreq * Camera.Target_LookAtSpeed);
            }
        }

        public void OnSaveCameraTargetState()
        {
            SavedTransform = Target;
            SavedVel = vel;
        }

        public void OnRestoreCameraTargetState()
        {
            Target = SavedTransform;
            vel = SavedVel;
        }
    }
}
