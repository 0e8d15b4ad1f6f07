/*
 * Builds the Bezier path a kicked ball follows from a start point to an end point. CreateCurve
 * works out the sideways curl from the player's swipe points through CalculateEffect, while
 * CreateCurveWithEffectAndMaxEffectDistance takes the curl direction and distance from its caller.
 * Both methods then pick a vertical midpoint offset, a horizontal midpoint offset and a tension
 * from the swipe mode, the agent's shoot mode, the action point's shot type and the free-kick
 * stat, and pass them to ShootCurveGeneration. The curl is kept in m_maxEffectDistance and
 * m_effectDirection, which ShootCurveGeneration reads, so they must be set before it runs.
 * ShootCurveGeneration also writes BallController's PathEndPoint.
 */
using System;
using UnityEngine;
using WhiteCat.Paths;

namespace Telvano.SS.Ball
{
    public class BallCurves : MonoBehaviour
    {
        /// <summary>
        /// When no explicit height factor reaches ShootCurveGeneration, the base arc height is the
        /// 3D distance divided by this; a 17 m shot gives 2. Pass curves also use it to size their
        /// extra ground node.
        /// </summary>
        public float LengthHighDivisor = 8.5f;
        /// <summary>
        /// Fraction of the way from start to end where the middle node sits, before midPointHOffset
        /// is added.
        /// </summary>
        public float MidPointBase = 0.55f;
        /// <summary>
        /// Only survives for swipe modes other than Pass and Default, because both creators
        /// overwrite it for those two modes.
        /// </summary>
        public float ParabolicBase = 0.5f;

        /// <summary>
        /// Sideways offset applied to the middle node, perpendicular to the shot. CalculateEffect
        /// only ever raises it, so Init resets it; without Init a larger value from a previous shot
        /// carries over.
        /// </summary>
        private float m_maxEffectDistance = 0;
        public float MaxEffectDistance { get { return m_maxEffectDistance; } }

        /// <summary>
        /// Only the sign is used. A positive value pushes the middle node to the negative side of
        /// the perpendicular, and any other value pushes it to the positive side.
        /// </summary>
        private float m_effectDirection = 0;
        public float EffectDirection { get { return m_effectDirection; } }

        /// <summary>
        /// Height treated as ground level for low shots. It is also the largest midpoint reduction
        /// a free kick gets in CreateCurve.
        /// </summary>
        private const float ZERO_Y = 0.125f;

        /// <summary>
        /// Created on first use and then reset and reused, so every returned BezierPath is the same
        /// component.
        /// </summary>
        private GameObject m_ballCurveObject;

        public void Init()
        {
            m_maxEffectDistance = 0;
            m_effectDirection = 0;
        }

        /// <summary>
        /// The incoming point is a world position. It is converted to screen space and then cast
        /// from the camera onto the horizontal plane through the origin.
        /// </summary>
        private Vector3 GetPlaneIntersection(Vector3 screenPos, Camera camera)
        {
            screenPos = camera.WorldToScreenPoint(screenPos);
            Plane plane = new Plane(Vector3.up, new Vector3(0f, 0f, 0f));
            return RMath.GetPlaneIntersection(screenPos, plane, camera);
        }

        /// <summary>
        /// Caps the curl at a thirtieth of the ground distance, scaled by the skill scalar, and
        /// cuts it to a tenth for low shots or headers. For example, 30 m with a scalar of 1 gives
        /// a cap of 1, and a low shot gives 0.1. With no swipe points, both fields keep their
        /// previous values.
        /// </summary>
        private void CalculateEffect(Vector3 vCurveStart, Vector3 vCurveEnd, bool low, bool headshoot)
        {
            if (BallController.Instance.BallSwipe.TouchSwipePoints.Count > 0)
            {
                int effectIndex = 0;

                vCurveStart.y = vCurveEnd.y = 0;
                float distance = Vector3.Distance(vCurveStart, vCurveEnd);
                float maxDistance = distance / 30f;
                float mod = 1;
                if (low)
                    mod = 0.1f;

                if (headshoot)
                    mod = 0.1f;

                maxDistance = maxDistance * BallController.Instance.SkillTechnique_EffectScalar * mod;
                // Only the first 60% of the swipe is examined, from index 1. With 10 points,
                // length is 6 and i runs from 1 to 5. With a single point the loop is skipped and
                // index 0 is used for the direction.
                int length = (int)(BallController.Instance.BallSwipe.TouchSwipePoints.Count * 0.6f);
                for (int i = 1; i < length; i++)
                {
                    Vector3 vTouchSwipePoint = BallController.Instance.BallSwipe.TouchSwipePoints[i];
                    vTouchSwipePoint = GetPlaneIntersection(vTouchSwipePoint, Camera.main);
                    Vector3 vProjection = Vector3.Project(vTouchSwipePoint - vCurveStart, vCurveEnd - vCurveStart);
                    Debug.DrawLine(vTouchSwipePoint, vProjection + vCurveStart, Color.red, 5f);
                    float fDistance = Vector3.Distance(
                        vTouchSwipePoint,
                        vProjection + vCurveStart);
                    // Once the stored value has reached the cap, any later point farther than the
                    // cap still moves effectIndex to itself.
                    if (fDistance > m_maxEffectDistance)
                    {
                        m_maxEffectDistance = Mathf.Clamp(fDistance, -maxDistance, maxDistance);
                        effectIndex = i;
                    }
                }
                Vector3 bestDirectionPoint = GetPlaneIntersection(BallController.Instance.BallSwipe.TouchSwipePoints[effectIndex], Camera.main);
                bestDirectionPoint.y = 0;
                // This is a 2D cross product in the XZ plane. Its sign tells which side of the
                // start-to-end line the chosen swipe point lies on.
                m_effectDirection = (bestDirectionPoint.x - vCurveStart.x) * (vCurveEnd.z - vCurveStart.z) - (bestDirectionPoint.z - vCurveStart.z) * (vCurveEnd.x - vCurveStart.x);
            }
        }
        public BezierPath CreateCurve(Vector3 vCurveStart, Vector3 vCurveEnd, SwipeMode swipeMode = SwipeMode.Default, AI.Agent shootingAgent = null, bool low = false, bool freekick = false)
        {
            BezierPath bPath = null;
            bool isHeadShoot = false;

            Vector3 vCurveStart2D = vCurveStart;
            Vector3 vCurveEnd2D = vCurveEnd;
            vCurveStart2D.y = vCurveEnd2D.y = 0.0f;

            float distance2D = Vector3.Distance(vCurveStart2D, vCurveEnd2D);

            float midpointVOffset = ParabolicBase;
            float midPointHOffset = 0f;
            float maxLengthHigh = 0.8f;
            float tempScale = 1f;

            float effectDistancePower = 0;

            // Default values
            AI.Agent.AgentShootMode shootMode = AI.Agent.AgentShootMode.DEFAULT;
            AI.ActionPoint.ShotType shotType = AI.ActionPoint.ShotType.DEFAULT;

            // The Unity bool conversion treats both a null agent and a destroyed agent as absent,
            // which keeps the defaults.
            if (shootingAgent)
            {
                shootMode = shootingAgent.CurrentAgentShootMode;

                AI.ActionPoint actionPoint = shootingAgent.CurrentActionPoint;
                if (actionPoint)
                {
                    shotType = actionPoint.ShootType;
                }
            }

            // Pass gets 0.5 and Default gets 0.8. Any other mode keeps ParabolicBase.
            switch (swipeMode)
            {
                case SwipeMode.Pass:
                    midpointVOffset = 0.5f;
                    break;

                case SwipeMode.Default:
                    midpointVOffset = 0.8f;
                    break;
            }

            // Crossing passes
            if (shotType == AI.ActionPoint.ShotType.CROSSING_PASS)
            {
                // A crossing pass made with a Default swipe gets a lower arc and a middle node
                // moved back. It also gets a tension of 0.58 and a fixed height factor of 5.4,
                // which replaces distance / LengthHighDivisor.
                switch (swipeMode)
                {
                    case SwipeMode.Default:
                        midpointVOffset = 0.45f;

                        midPointHOffset = -0.05f;
                        maxLengthHigh = 0.58f;
                        effectDistancePower = 5.4f;
                        break;
                    default:
                        break;
                }
            }

            // A header aimed below 1 m gets a flat midpoint. Otherwise the offset rises with
            // distance and reaches 0.15 at 14 m, because Lerp clamps at t = 1.
            if (shootMode == AI.Agent.AgentShootMode.HEAD_SHOOT)
            {
                if (vCurveEnd.y < 1f) // header far away 
                {
                    midpointVOffset = 0;
                }
                else
                {
                    midpointVOffset = Mathf.Lerp(0f, 0.15f, (distance2D + 6f) / 20f);
                }

                // The end is pulled back toward the start along the 3D direction, using the ground
                // distance as the length. At 10 m, tempScale is 0.825, so the end lands 8.25 m
                // from the start.
                tempScale = Mathf.Lerp(1f, 0.65f, distance2D / 20f);

                Vector3 dir = (vCurveEnd - vCurveStart).normalized;
                vCurveEnd = vCurveStart + (distance2D * tempScale) * dir;

                isHeadShoot = true;
            }
            else if (shootMode == AI.Agent.AgentShootMode.CHILENA_SHOOT)
            {
                // CHILENA_SHOOT uses the same height rule without the +6 bias and does not shorten
                // the end point. It still counts as a header for the curl reduction.
                if (vCurveEnd.y < 1f) // header far away 
                {
                    midpointVOffset = 0f;
                }
                else
                {
                    midpointVOffset = Mathf.Lerp(0f, 0.15f, (distance2D) / 20f);
                }

                isHeadShoot = true;
            }

            // Calculate the maximum effect distance, it will be work as an offset on the Y axis
            CalculateEffect(vCurveStart, vCurveEnd, low, isHeadShoot);

            // The stat comes from BallController's ShootingAgent, not from the shootingAgent
            // parameter, and stays 0 when there is none.
            float shootingAgentFreeKicks = 0f;
            if (BallController.Instance.ShootingAgent)
            {
                shootingAgentFreeKicks = BallController.Instance.ShootingAgent.GetComponent<AgentStats>().FreeKicks;
            }

            // For a raised free kick, a stat of 0 maps to a horizontal offset of 0.05, a 0.33 end
            // lift and a ZERO_Y cut to the arc. A stat of 1 maps to -0.15 with no lift and no cut.
            if (freekick
                && !low)
            {
                midPointHOffset = RMath.Remap(shootingAgentFreeKicks, 0f, 1f, 0.05f, -0.15f);
                vCurveEnd.y += RMath.Remap(shootingAgentFreeKicks, 0f, 1f, 0.33f, 0f);
                midpointVOffset -= RMath.Remap(shootingAgentFreeKicks, 0f, 1f, ZERO_Y, 0f);
            }

            // Generate a Bezier Curve using the 3 given points
            bPath = ShootCurveGeneration(vCurveStart, vCurveEnd, low, maxLengthHigh, midpointVOffset, midPointHOffset, effectDistancePower, swipeMode);

            return bPath;
        }


        /// <summary>
        /// Same setup as CreateCurve, except that the curl comes from the arguments instead of the
        /// swipe, there is no CHILENA branch, low shots are lifted to ground height and the
        /// free-kick mapping differs.
        /// </summary>
        public BezierPath CreateCurveWithEffectAndMaxEffectDistance(Vector3 vCurveStart, Vector3 vCurveEnd, SwipeMode swipeMode, AI.Agent shootingAgent, bool low, bool freekick, float effectDirection, float maxEffectDistance)
        {
            BezierPath bPath = null;
            bool isHeadShoot = false;

            Vector3 vCurveStart2D = vCurveStart;
            Vector3 vCurveEnd2D = vCurveEnd;
            vCurveStart2D.y = vCurveEnd2D.y = 0.0f;

            float distance2D = Vector3.Distance(vCurveStart2D, vCurveEnd2D);

            float midpointVOffset = ParabolicBase;
            float midPointHOffset = 0f;
            float maxLengthHigh = 0.8f;
            float tempScale = 1f;

            float effectDistancePower = 0;

            // Default values
            AI.Agent.AgentShootMode shootMode = AI.Agent.AgentShootMode.DEFAULT;
            AI.ActionPoint.ShotType shotType = AI.ActionPoint.ShotType.DEFAULT;

            if (shootingAgent)
            {
                shootMode = shootingAgent.CurrentAgentShootMode;

                AI.ActionPoint actionPoint = shootingAgent.CurrentActionPoint;
                if (actionPoint)
                {
                    shotType = actionPoint.ShootType;
                }
            }

            switch (swipeMode)
            {
                case SwipeMode.Pass:
                    midpointVOffset = 0.5f;
                    break;

                case SwipeMode.Default:
                    midpointVOffset = 0.8f;
                    break;
            }

            // Crossing passes
            if (shotType == AI.ActionPoint.ShotType.CROSSING_PASS)
            {
                switch (swipeMode)
                {
                    case SwipeMode.Default:

                        midpointVOffset = 0.45f;
                        midPointHOffset = -0.05f;
                        maxLengthHigh = 0.58f;
                        effectDistancePower = 5.4f;
                        break;
                    default:
                        break;
                }
            }

            if (shootMode == AI.Agent.AgentShootMode.HEAD_SHOOT)
            {
                if (vCurveEnd.y < 1f) // header far away 
                {
                    midpointVOffset = 0;
                }
                else
                {
                    midpointVOffset = Mathf.Lerp(0f, 0.15f, (distance2D + 6f) / 20f);
                }

                tempScale = Mathf.Lerp(1f, 0.65f, distance2D / 20f);

                Vector3 dir = (vCurveEnd - vCurveStart).normalized;
                vCurveEnd = vCurveStart + (distance2D * tempScale) * dir;

                isHeadShoot = true;
            }

            // We set the new max effect distance and direction
            m_effectDirection = effectDirection;
            m_maxEffectDistance = maxEffectDistance;

            // Override y pos of start and end for low curve
            if (low)
            {
                // Keeps low shots from starting or ending below ZERO_Y.
                if (vCurveStart.y < ZERO_Y)
                {
                    vCurveStart = new Vector3(vCurveStart.x, ZERO_Y, vCurveStart.z);
                }
                if (vCurveEnd.y < ZERO_Y)
                {
                    vCurveEnd = new Vector3(vCurveEnd.x, ZERO_Y, vCurveEnd.z);
                }
            }

            float shootingAgentFreeKicks = 0f;
            if (BallController.Instance.ShootingAgent)
            {
                shootingAgentFreeKicks = BallController.Instance.ShootingAgent.GetComponent<AgentStats>().FreeKicks;
            }

            // Here the horizontal offset runs from 0 to -0.2 even for low shots. Raised shots lift
            // the end by up to 0.2 at stat 0 and raise the arc by up to 0.25 at stat 1.
            if (freekick)
            {
                midPointHOffset = RMath.Remap(shootingAgentFreeKicks, 0f, 1f, 0f, -0.2f);
                if (!low)
                {
                    vCurveEnd.y += RMath.Remap(shootingAgentFreeKicks, 0f, 1f, 0.2f, 0f);
                    midpointVOffset += RMath.Remap(shootingAgentFreeKicks, 0f, 1f, 0f, 0.25f);
                }
            }

            // Generate a Bezier Curve using the 3 given points
            bPath = ShootCurveGeneration(vCurveStart, vCurveEnd, low, maxLengthHigh, midpointVOffset, midPointHOffset, effectDistancePower, swipeMode);

            return bPath;
        }

        /// <summary>
        /// tension receives maxLengthHigh, and lengthHighFactor receives effectDistancePower, which
        /// is 0 unless the shot is a crossing pass.
        /// </summary>
        private BezierPath ShootCurveGeneration(Vector3 vCurveStart, Vector3 vCurveEnd, bool low, float tension = 0.8f, float midPointVOffset = 0.5f, float midPointHOffset = 0, float lengthHighFactor = 0, SwipeMode mode = SwipeMode.Default)
        {
            BezierPath bPath;
            if (m_ballCurveObject == null)
            {
                m_ballCurveObject = new GameObject("BallBezierCurve");
                bPath = m_ballCurveObject.AddComponent<BezierPath>();
            }
            else
            {
                bPath = m_ballCurveObject.GetComponent<BezierPath>();
                bPath.Reset();

            }


            // Now we can do the parabollic function here
            // Between the startPoint, and the endPoint we can do what we want here - Parabola the best option!!!
            // Lets get the middle point, where the ball will touch the ground
            float distance3D = (vCurveStart - vCurveEnd).magnitude;

            // We calculate the parabolic path with the actual point
            float lengthHigh = lengthHighFactor;
            if (lengthHigh == 0)
            {
                lengthHigh = distance3D / LengthHighDivisor;
            }

            // Example: both ends at y 0.125 over 17 m give 2 + 0.125 = 2.125, then Lerp(0.125,
            // 4.25, 0.8) = 3.425.
            lengthHigh = lengthHigh + (vCurveStart.y + vCurveEnd.y) / 2f;

            lengthHigh = Mathf.Lerp((vCurveStart.y + vCurveEnd.y) / 2f, lengthHigh * 2, midPointVOffset);


            // Now lets see where the point touches the ground PRIMERO CALCULAMOS
            Vector3 middlePos = Vector3.Lerp(vCurveStart, vCurveEnd, (MidPointBase + midPointHOffset));

            // This undoes the free-kick end lift at the middle. An offset of 0.05 drops the middle
            // by 0.33, and a crossing pass's -0.05 drops it by 0.165.
            if (midPointHOffset != 0)
            {
                middlePos.y -= RMath.Remap(midPointHOffset, 0.05f, -0.15f, 0.33f, 0);
            }

            // We get a middle position on the X axis
            Vector3 middlePosOffset = middlePos - vCurveStart;

            // This gives the horizontal perpendicular to the start-to-middle line. The middle node
            // is then shifted along it by the curl distance.
            Vector3 parabolicDir = Vector3.Cross(middlePosOffset, Vector3.up);
            parabolicDir.Normalize();

            // Now we take the Ball's seetings for the effect!!! we send a parabolic effect direction modif
            parabolicDir = (m_effectDirection > 0 ? -m_maxEffectDistance : m_maxEffectDistance) * parabolicDir + middlePos;

            Vector3 endPointDirPoint;
            Vector3 m_vOffsetPoint = parabolicDir + new Vector3(0, lengthHigh * 0.5f, 0) - vCurveStart;
            endPointDirPoint = m_vOffsetPoint.normalized;

            // All three handles of node 0 sit on the start, so the path leaves the start with no
            // tangent handle.
            bPath.SetMiddleControlPoint(0, vCurveStart);
            bPath.SetBackControlPoint(0, vCurveStart);
            bPath.SetForwardControlPoint(0, vCurveStart);

            // First Control Point the parabolic peak height
            Vector3 dir = (vCurveEnd - vCurveStart).normalized;
            endPointDirPoint = (vCurveEnd - vCurveStart).normalized;

            // Node 1's handles lie along the start-to-end direction, each distance3D * (1 -
            // tension) long. That is 3.4 m for 17 m at tension 0.8, and 7.14 m for a crossing pass
            // at 0.58.
            bPath.SetMiddleControlPoint(1, parabolicDir);
            bPath.SetBackControlPoint(1, parabolicDir + endPointDirPoint * (-distance3D * (1f - tension)));
            bPath.SetForwardControlPoint(1, parabolicDir + endPointDirPoint * (distance3D * (1f - tension)));


            // Dependant on the ball's power (headshot moment) we shake the tangent dirs over here
            if (low)
            {
                // We set the parabolicDir with the vCurveStart
                parabolicDir.y = vCurveStart.y = vCurveEnd.y = ZERO_Y;
                // Ajustamos la tangente en consecuencia
                endPointDirPoint = (vCurveEnd - parabolicDir).normalized;
            }
            else
            {
                // The peak is the average of the arc height and the middle's lerped height, for
                // example (3.425 + 0.125) / 2 = 1.775. Low shots instead use ZERO_Y.
                parabolicDir.y = (lengthHigh + parabolicDir.y) * 0.5f;

                endPointDirPoint = (vCurveEnd - (parabolicDir + new Vector3(0, lengthHigh * 0.5f, 0))).normalized;

            }
            bPath.SetMiddleControlPoint(1, parabolicDir); // Link middle point with Parabolic offset
            // Adds the third node. Its handles collapse onto the end, and the end becomes
            // PathEndPoint.
            bPath.InsertNode(2);

            // Last Control Point the final point
            bPath.SetMiddleControlPoint(2, vCurveEnd);
            bPath.SetBackControlPoint(2, vCurveEnd);
            bPath.SetForwardControlPoint(2, vCurveEnd);

            // We set the pathEndPoint  
            BallController.Instance.PathEndPoint = vCurveEnd;

            // Extra node to push the ball into ground level for flat shots
            if (mode == SwipeMode.Pass && !low)
            {
                // For a raised pass, this builds a fourth ground-level node beyond the end, in the
                // direction from node 1's forward handle toward the end.
                dir = (vCurveEnd - vCurveStart).normalized;
                endPointDirPoint = (vCurveEnd - (parabolicDir + dir * (distance3D * (1f - tension)))).normalized;

                // distance3D is reused as a length of 3.4 times the end height, so an end at 1 m
                // puts the ground node 3.4 m past it.
                distance3D = vCurveEnd.y * LengthHighDivisor * 0.4f;
                Vector3 tempPoint = endPointDirPoint * distance3D;
                tempPoint += vCurveEnd;
                tempPoint.y = 0;

                // The lift only tilts node 3's back handle; node 2 was already placed.
                vCurveEnd.y += vCurveEnd.y * 0.4f;
                endPointDirPoint = (vCurveEnd - tempPoint).normalized;


                // We push inward the ball
                bPath.InsertNode(3);
                bPath.SetMiddleControlPoint(3, tempPoint);
                bPath.SetBackControlPoint(3, tempPoint + endPointDirPoint * (distance3D * (1f - tension)));
                bPath.SetForwardControlPoint(3, tempPoint);

                // We set the pathEndPoint  
                BallController.Instance.PathEndPoint = tempPoint;
            }

            // The returned path is the shared component, so a later call resets it.
            return bPath;
        }
    }
}
