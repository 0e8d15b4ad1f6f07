/*
 * Turns a touch swipe into a shot or pass request for BallController. OnSwipeBegin accepts a swipe
 * only when it starts on a TAG_TOUCH_INIT collider while the camera is in interaction mode and no
 * replay is playing. OnSwipeUpdate cancels the swipe when the trail is more than 2.5 times the
 * straight distance between its second and last points. OnSwipeEnd raycasts the release point to
 * choose Shoot, Pass or Default mode, limits the target and passes it to the controller.
 * ShootEnabled carries acceptance from begin to end, while SSCamera.Instance.Initialized is
 * cleared during a swipe and set again at its end or on Reset.
 */
using System.Collections.Generic;
using Telvano.Debugging;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.CameraSystem;
using UnityEngine;

namespace Telvano.SS.Ball
{
    public class BallSwipe : MonoBehaviour
    {
        /// <summary>
        /// Live list from the trail, so the count and contents change as the swipe grows.
        /// </summary>
        public List<Vector3> TouchSwipePoints => m_SwipeTrail.Points;

        public bool ShootEnabled;
        public SwipeMode Mode;
        public Vector3 ShootTarget;
        public GameObject TargetedObject;
        public BallSwipeTrail m_SwipeTrail;

        /// <summary>
        /// Raw point hit by the release ray, before any distance limit.
        /// </summary>
        private Vector3 goalTarget;

        /// <summary>
        /// The release ray tests ground and touch-swipe layers. The begin ray tests only the
        /// touch-init layer.
        /// </summary>
        int layerMaskSwipe;
        int layerMaskTouchTrigger;

        private float angle;
        private float tempAngle = 45.0f;

        /// <summary>
        /// Once false, later swipes cannot turn ShootEnabled on through OnSwipeBegin. Nothing in
        /// this class sets it back to true.
        /// </summary>
        public bool ValidSwipInit = true;

        /// <summary>
        /// Progress marker written at each step of OnSwipeEnd and logged with a caught
        /// NullReferenceException to show how far the method got.
        /// </summary>
        private int debugNullFlag = -1;

        private void Start()
        {
            layerMaskSwipe = (1 << LayerMask.NameToLayer(TAGS.LAYER_GROUND)) | (1 << LayerMask.NameToLayer(TAGS.LAYER_TOUCH_SWIPE));
            layerMaskTouchTrigger = 1 << LayerMask.NameToLayer(TAGS.LAYER_TOUCH_INIT);
        }

        /// <summary>
        /// Returns the component to idle and gives camera control back.
        /// </summary>
        public void Reset()
        {
            ShootEnabled = false;
            TargetedObject = null;
            Mode = SwipeMode.Default;
            SSCamera.Instance.Initialized = true;
        }

        public void InitSwipe(bool show)
        {
            if (show)
            {
            }
        }

        public bool OnSwipeBegin()
        {
            if (SSCamera.Instance.Initialized && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION)
            {
                if (!ReplayMNG.Instance.Playing)
                {
                    RaycastHit touchedObject;
                    Ray ray = SSCamera.Instance.Camera.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out touchedObject, Mathf.Infinity, layerMaskTouchTrigger))
                    {
                        // While ValidSwipInit is false the hit is not examined, and ShootEnabled
                        // keeps whatever value it already had.
                        if (ValidSwipInit)
                        {
                            if (!touchedObject.collider.CompareTag("TAG_TOUCH_INIT"))
                            {
                                ShootEnabled = false;
                                ValidSwipInit = false;
                                return false;
                            }
                            else
                            {
                                
                                ShootEnabled = true;
                                BallController.Instance.WasLastSwipeCancelled = false;
                            }
                        }
                    }
                    else
                    {
                        ValidSwipInit = false;
                    }

                    // An accepted swipe takes camera control away and clears the previous target
                    // and mode.
                    if (ShootEnabled)
                    {
                        SSCamera.Instance.Initialized = false;
                        TargetedObject = null;
                        Mode = SwipeMode.Default;
                        return true;
                    }
                }
            }

            return false;
        }

        public bool OnSwipeUpdate()
        {
            // Needs at least three points. Example: a trail length of 10 with 3 units between
            // points[1] and the last point gives 10 > 7.5, so the swipe is cancelled.
            if (TouchSwipePoints.Count > 2)
            {
                Vector3 penultimateTouchPoint = TouchSwipePoints[1];
                Vector3 lastTouchPoint = TouchSwipePoints[TouchSwipePoints.Count - 1];

                float touchDistance = Vector3.Distance(penultimateTouchPoint, lastTouchPoint);

                if (m_SwipeTrail.Length > 2.5f * touchDistance)
                {
                    Debugger.Log("INPUT", $"Swipe Canceled by distance: Swipe length {m_SwipeTrail.Length} - Touch distance {touchDistance}");
                    ShootEnabled = false;
                    return false;
                }
            }

            return true;
        }

        public bool OnSwipeEnd()
        {
            try
            {
                // Camera control is restored first, whether or not a shot follows.
                SSCamera.Instance.Initialized = true;

                if (ShootEnabled)
                {
                    debugNullFlag = 0;
                    RaycastHit touchedObject;
                    if (Camera.main == null)
                    {
                        return false;
                    }

                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out touchedObject, Mathf.Infinity, layerMaskSwipe))
                    {
                        debugNullFlag = 1;
                        goalTarget = touchedObject.point;
                        if (touchedObject.collider.CompareTag("TAG_TOUCH_GOAL"))
                        {
                            debugNullFlag = 2;
                            //Shoot
                            Debugger.Log("INPUT", "Shoot Mode");
                            TargetedObject = touchedObject.transform.gameObject;
                            Mode = SwipeMode.Shoot;
                        }
                        else if (touchedObject.collider.CompareTag("TAG_TOUCH_PASS") && (touchedObject.collider.transform.position.z > BallController.Instance.transform.position.z
                            || (touchedObject.collider.transform.position - BallController.Instance.transform.position).sqrMagnitude > 100))
                        {
                            debugNullFlag = 3;
                            //Pass
                            Debugger.Log("INPUT", "Pass Mode");
                            TargetedObject = touchedObject.transform.parent.gameObject;
                            Mode = SwipeMode.Pass;
                        }
                        else
                        {
                            debugNullFlag = 4;
                            //All sides
                            Debugger.Log("INPUT", "Default Mode");
                            TargetedObject = null;
                            Mode = SwipeMode.Default;
                        }

                        debugNullFlag = 5;
                        ShootTarget = goalTarget;
                        float shootDistance = Vector3.Distance(transform.position, ShootTarget);
                        Debugger.Log("INPUT", "ShootTarget: " + ShootTarget);

                        // A result above zero lets the swipe go ahead. The second argument is true
                        // only when no target is forced.
                        if (BallController.Instance.ShootZone.CheckShootPoint(ShootTarget, BallController.Instance.ForceSwipeTarget == null, BallController.Instance.ForceSwipeTarget) > 0)
                        {
                            debugNullFlag = 6;
                            if (Mode == SwipeMode.Default)
                            {
                                debugNullFlag = 7;
                                // Default mode limits the target along the swipe direction and
                                // puts it on the ground. Example: ball at the origin, hit at
                                // (0,0,30) and a maximum of 20 give a target of (0,0,20).
                                if (shootDistance > SCPublicParams.Instance.MAX_PASS_DISTANCE)
                                {
                                    shootDistance = SCPublicParams.Instance.MAX_PASS_DISTANCE;
                                    TargetedObject = null;
                                }

                                ShootTarget = transform.position + ((ShootTarget - transform.position).normalized * shootDistance);
                                ShootTarget.y = 0;
                            }
                            else
                            {
                                // Shoot and Pass keep the raw hit point but drop the targeted
                                // object when it lies beyond the maximum pass distance.
                                ShootTarget = goalTarget;
                                if (shootDistance > SCPublicParams.Instance.MAX_PASS_DISTANCE)
                                {
                                    TargetedObject = null;
                                }
                            }

                            debugNullFlag = 7;

                            if (BallController.Instance.ForceSwipeTarget != null)
                            {
                                SCEvents.Notify(SCEvents.SCEventTypes.BallSwipeSuccessTutorial);
                            }
                            
                            BallController.Instance.ShootZone.HideShootZone();

                            debugNullFlag = 8;
                            // UseTimeStop decides which controller entry point gets the finished
                            // swipe, and both paths disarm the swipe.
                            if (SoccerCore.UseTimeStop)
                            {
                                BallController.Instance.OnTouchSwipeFinished(ShootTarget, Mode, true, 0,
                                    0);
                                ShootEnabled = false;
                                return true;
                            }

                            BallController.Instance.OnTouchSwipeFinished_NoTimeFreeze(ShootTarget, Mode);
                            ShootEnabled = false;
                            return true;
                        }

                        debugNullFlag = 9;
                        // A rejected release point starts the controller's Wait coroutine on this
                        // component and returns false.
                        StartCoroutine(BallController.Instance.Wait());
                        debugNullFlag = 10;
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                // Only NullReferenceException is caught. It is logged with both cameras and the
                // progress marker, and the method then returns false.
                SSHeroCrashlytics.Log(e, "[Excepcion en BallSwipe OnSwipeEnd]: \n\n[STATUS]: \n", SSCamera.Instance, Camera.main, debugNullFlag);
            }

            return false;
        }
    }
}
