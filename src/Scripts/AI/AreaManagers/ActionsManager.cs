/*
 * Caches the box colliders of every ActionPoint and ControlPoint in the scene when Init runs, then
 * answers spatial queries against those arrays. The two closest-point searches prefer the nearest
 * collider whose closest bound point lies at or beyond the query's z. If no collider lies ahead,
 * they return the nearest one overall. FindClosestPoint runs both searches, tags each result with
 * its area type and picks one. The contains-point lookups flatten the query to y = 0 and return
 * the first collider in array order whose bounds hold it. Init must run before any query, because
 * the arrays stay null until then.
 */
using UnityEngine;
using System.Linq;

namespace Telvano.SS.AI
{
    public class ActionsManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last ActionsManager to awake is the one Instance returns.
        /// </summary>
        private static ActionsManager instance;

        public static ActionsManager Instance { get { return instance; } }

        /// <summary>
        /// Index order follows FindObjectsOfType. That order settles distance ties, since the
        /// searches use a strict less-than, and decides the first match in the contains-point
        /// lookups.
        /// </summary>
        BoxCollider[] m_actionPoints;
        BoxCollider[] m_controlPoints;

        /// <summary>
        /// Tags a NextPointData. ACTION_POINT is the default value, so results that have not gone
        /// through FindClosestPoint read as action points.
        /// </summary>
        public enum IAAreaType
        {
            ACTION_POINT,
            CONTROL_POINT
        }

        void Awake()
        {
            instance = this;
        }

        public void Init()
        {
            ActionPoint[] actionPointsGO = GameObject.FindObjectsOfType<ActionPoint>();
            m_actionPoints = new BoxCollider[actionPointsGO.Length];
            for (int i = 0; i < actionPointsGO.Length; i++)
            {
                m_actionPoints[i] = actionPointsGO[i].GetComponent<BoxCollider>();
            }

            // Control points!
            ControlPoint[] controlPoints = GameObject.FindObjectsOfType<ControlPoint>();
            m_controlPoints = new BoxCollider[controlPoints.Length];
            for (int i = 0; i < controlPoints.Length; i++)
            {
                m_controlPoints[i] = controlPoints[i].GetComponent<BoxCollider>();
            }
        }

        /// <summary>
        /// Skips special-shoot points. Returns null only when no action points are cached, and
        /// returns a NextPointData with a null collider when every one is a special shoot.
        /// </summary>
        public NextPointData FindClosestActionPoint(Vector3 position)
        
        {
            if (m_actionPoints.Length > 0)
            {
                float closestDistance = float.MaxValue;
                NextPointData closestPoint = new NextPointData();
                bool closestPointIsAhead = false;

                float bestNonSpecialShootDistance = float.MaxValue;
                NextPointData bestNonSpecialShootPoint = new NextPointData();

                for (int i = 0; i < m_actionPoints.Length; i++)
                {

                    if (m_actionPoints[i].GetComponent<ActionPoint>().IsSpecialShoot)
                        continue;


                    Vector3 pointOnCollider = m_actionPoints[i].ClosestPointOnBounds(position);
                    float distance = Vector3.Distance(position, pointOnCollider);
                    // A point counts as ahead when its nearest bound point has z at least the
                    // query's z. For example, from z = 5 a box spanning z 3 to 8 gives z = 5 and
                    // counts, while a box ending at z = 4 does not.
                    if (pointOnCollider.z >= position.z && distance < closestDistance)
                    {
                        closestPoint.NextPointCollider = m_actionPoints[i];
                        closestPoint.ClosestPointOnBounds = pointOnCollider;
                        closestDistance = distance;
                        closestPointIsAhead = true;
                    }

                    // Once any point ahead has been found this branch stops updating. The fallback
                    // is only returned when nothing lies ahead, and in that case it is the nearest
                    // point overall.
                    if (!closestPointIsAhead && distance < bestNonSpecialShootDistance)
                    {
                        bestNonSpecialShootPoint.NextPointCollider = m_actionPoints[i];
                        bestNonSpecialShootPoint.ClosestPointOnBounds = pointOnCollider;
                        bestNonSpecialShootDistance = distance;
                    }
                }

                return closestPointIsAhead ? closestPoint : bestNonSpecialShootPoint;
            }
            return null;
        }

        /// <summary>
        /// Same search as FindClosestActionPoint, run over control points and with no special-shoot
        /// filter.
        /// </summary>
        public NextPointData FindClosestControlPoint(Vector3 position)
        {
            if (m_controlPoints.Length > 0)
            {
                float closestDistance = float.MaxValue;
                NextPointData closestPoint = new NextPointData();
                bool closestPointIsAhead = false;

                float bestBehindPointDistance = float.MaxValue;
                NextPointData bestBehindPoint = new NextPointData();


                for (int i = 0; i < m_controlPoints.Length; i++)
                {
                    Vector3 pointOnCollider = m_controlPoints[i].ClosestPointOnBounds(position);
                    float distance = Vector3.Distance(position, pointOnCollider);
                    if (pointOnCollider.z >= position.z && distance < closestDistance)
                    {
                        closestPoint.NextPointCollider = m_controlPoints[i];
                        closestPoint.ClosestPointOnBounds = pointOnCollider;
                        closestDistance = distance;
                        closestPointIsAhead = true;
                    }

                    if(!closestPointIsAhead && distance < bestBehindPointDistance)
                    {
                        bestBehindPoint.NextPointCollider = m_controlPoints[i];
                        bestBehindPoint.ClosestPointOnBounds = pointOnCollider;
                        bestBehindPointDistance = distance;
                    }
                }

                return closestPointIsAhead ? closestPoint : bestBehindPoint;
            }
            return null;
        }

        public NextPointData FindClosestPoint(Vector3 position)
        {
            NextPointData actionPoint = FindClosestActionPoint(position);
            if(actionPoint!=null)
                actionPoint.ColliderType = IAAreaType.ACTION_POINT;

            NextPointData controlPoint = FindClosestControlPoint(position);
            if(controlPoint!=null)
                controlPoint.ColliderType = IAAreaType.CONTROL_POINT;

            if(actionPoint!=null && controlPoint!=null)
            {
                // When both are ahead the strictly nearer one wins, so at equal distance the
                // control point is chosen.
                if(actionPoint.ClosestPointOnBounds.z >= position.z && controlPoint.ClosestPointOnBounds.z >= position.z)
                {
                    if (Vector3.Distance(position, actionPoint.ClosestPointOnBounds) < Vector3.Distance(position, controlPoint.ClosestPointOnBounds))
                        return actionPoint;
                    else
                        return controlPoint;
                    
                }
                else if(actionPoint.ClosestPointOnBounds.z >= position.z)
                {
                    return actionPoint;
                }
                else
                {
                    // Reached when neither point is ahead or only the control point is; the
                    // control point is returned in both cases, whatever the distances.
                    return controlPoint;
                }
            }
            else if(actionPoint != null)
            {
                return actionPoint;
            }
            else if(controlPoint != null)
            {
                return controlPoint;
            }
            else
            {
                return null;
            }
        }

        public ActionPoint FindActionPointWhichContainsPoint(Vector3 point)
        {
            // Only the local copy is flattened, so a box must reach y = 0 for a point to be found
            // inside it.
            point.y = 0f;
            foreach (BoxCollider collider in m_actionPoints)
            {
                if (collider.bounds.Contains(point))
                {
                    return collider.GetComponent<ActionPoint>();
                }
            }
            return null;
        }

        public ControlPoint FindControlPointWhichContainsPoint(Vector3 point)
        {
            point.y = 0f;
            foreach (BoxCollider collider in m_controlPoints)
            {
                if (collider.bounds.Contains(point))
                {
                    return collider.GetComponent<ControlPoint>();
                }
            }
            return null;
        }

        /// <summary>
        /// Linq First throws InvalidOperationException when no action point has the id. Every
        /// cached collider must carry an ActionPoint.
        /// </summary>
        public ActionPoint GetActionPointById(int id)
        {
            return m_actionPoints.Where(s => s.GetComponent<ActionPoint>().Id == id).First().GetComponent<ActionPoint>();
        }
    }

    /// <summary>
    /// Result of a closest-point query: the collider, the point on its bounds nearest the query,
    /// and the area type that FindClosestPoint assigns.
    /// </summary>
    [System.Serializable]
    public class NextPointData
    {
        public BoxCollider NextPointCollider;
        public Vector3 ClosestPointOnBounds;
        public ActionsManager.IAAreaType ColliderType;

        public bool IsControlPoint
        {
            get
            {
                return ColliderType == ActionsManager.IAAreaType.CONTROL_POINT;
            }
        }
        public bool IsActionPoint
        {
            get
            {
                return ColliderType == ActionsManager.IAAreaType.ACTION_POINT;
            }
        }

        public override string ToString()
        {
            return "NextPointCollider: " + NextPointCollider + " ClosestPointOnBounds: " + ClosestPointOnBounds + " ColliderType:" + ColliderType;
        }
    }
}
