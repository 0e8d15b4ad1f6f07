/*
 * Describes one predicted, reachable point of the ball's trajectory as produced by
 * BallController's path sampling: where it is, when the ball gets there and in which stage of the
 * path. The speed fields start at -1 until assigned, and an action point can be attached later.
 */
using UnityEngine;
using Telvano.SS.AI;

namespace Telvano.SS.Ball
{
    public partial class BallController : MonoBehaviour
    {
        public struct BallPoint
        {
            public enum PointType
            {
                NONE,
                FINAL_BALL_POS,
                PATH_END,
                PRE_PATH_END,
                POST_PATH_END,
                FAKE_POS
            }

            public PointType Type;
            public Vector3 Point;
            public Vector3 XZPoint;
            public float SpeedToReach;
            public float BallTimeToReach;
            public float SpeedToInterceptionKick;
            public ActionPoint IKActionPoint;


            public bool HyperSpeed;
            public int Index;

            public BallPoint(PointType type, Vector3 point, float timeToReach, int index)
            {
                this.Type = type;
                this.Point = point;
                // point is a copy held by the constructor, so zeroing its height changes only
                // XZPoint, not Point.
                point.y = 0;
                this.XZPoint = point;
                this.SpeedToReach = -1;
                this.SpeedToInterceptionKick = -1;
                this.BallTimeToReach = timeToReach;
                this.Index = index;
                this.IKActionPoint = null;
                this.HyperSpeed = false;
            }

            public void SetActionPoint(ActionPoint ap)
            {
                this.IKActionPoint = ap;
            }

            /// <summary>
            /// Copies every field. The IKActionPoint reference is shared, not duplicated, so both
            /// copies point to the same ActionPoint.
            /// </summary>
            public BallPoint GetCopy()
            {
                return new BallPoint
                {
                    BallTimeToReach = this.BallTimeToReach,
                    IKActionPoint = this.IKActionPoint,
                    Index = this.Index,
                    Point = this.Point,
                    SpeedToInterceptionKick = this.SpeedToInterceptionKick,
                    SpeedToReach = this.SpeedToReach,
                    Type = this.Type,
                    XZPoint = this.XZPoint,
                    HyperSpeed = this.HyperSpeed
                };
            }

            public override string ToString()
            {
                return "Type:" + Type + " Point:" + Point + " SpeedToReach:" + SpeedToReach + " Index:" + Index;
            }
        }
    }
}
