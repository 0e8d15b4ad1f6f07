using BehaviorDesigner.Runtime.Tasks;
using Telvano.SS.Ball;
using UnityEngine;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano")]
    [TaskDescription("Chooses the chaser's interception point on the ball path, hands it to the AIManager and runs there.")]
    public class Intercept : SSAction
    {
        public override TaskStatus OnUpdate()
        {
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            if (m_agent.IsIntercepting)
            {
                return TaskStatus.Success;
            }

            BallController ball = BallController.Instance;
            BallController.BallPoint[] points = ball.GetPathInterestingPoints();
            if (points.Length == 0)
            {
                points = new[] { new BallController.BallPoint(BallController.BallPoint.PointType.FINAL_BALL_POS, ball.FinalBallPosition, ball.PathDuration, 0) };
            }

            for (int i = 0; i < points.Length; i++)
            {
                points[i].SpeedToReach = m_agent.CalculateSpeedToReachBallPoint(points[i]);
            }

            BallController.BallPoint selected = InterceptUtils.GetSelectedPoint(m_agent, points,
                InterceptUtils.SelectedPointStrategy.FIRST_ACCESSIBLE_POINT, InterceptUtils.SelectedPointStrategy.LOWEST_VELOCITY);

            // A point the agent cannot reach in time: it runs there anyway and chases the ball once it is free.
            m_agent.ImpossibleControl = !(m_agent.IsValidSpeed(selected.SpeedToReach) && m_agent.IsValidHeight(selected.Point.y));
            m_agent.StoreInterceptPoint(selected);
            m_agent.CurrentInterceptionMode = Agent.InterceptionMode.CHASING_NORMAL;
            m_agent.Move(selected.XZPoint, ball.Ball.transform, Mathf.Clamp(selected.SpeedToReach, 0f, m_agent.MaxSpeed));
            m_agent.IsIntercepting = true;

            if (m_agent.IsAttacker)
            {
                AIManager.Instance.SetAttackerInterceptionCandidates(points);
                AIManager.Instance.SetAttackerSelectedPoint(selected);
            }
            else
            {
                AIManager.Instance.SetDefenderInterceptionCandidates(points);
                AIManager.Instance.SetDefenderSelectedPoint(selected);
            }

            return TaskStatus.Success;
        }
    }
}
