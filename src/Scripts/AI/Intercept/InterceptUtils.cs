using Telvano.SS.Ball;

namespace Telvano.SS.AI
{
    // Picks an agent's interception point among the ball path points (in path order, each with the speed the agent needs to reach it).
    public static class InterceptUtils
    {
        public enum SelectedPointStrategy
        {
            FIRST_ACCESSIBLE_POINT,
            LOWEST_VELOCITY
        }

        // The point the strategy picks; if it finds none, the one the fallback strategy picks.
        public static BallController.BallPoint GetSelectedPoint(Agent agent, BallController.BallPoint[] points, SelectedPointStrategy strategy, SelectedPointStrategy fallback)
        {
            int index = Select(agent, points, strategy);
            if (index < 0)
            {
                index = Select(agent, points, fallback);
            }
            return index < 0 ? points[points.Length - 1] : points[index];
        }

        static int Select(Agent agent, BallController.BallPoint[] points, SelectedPointStrategy strategy)
        {
            int selected = -1;
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].SpeedToReach < 0f)
                {
                    continue;
                }
                if (strategy == SelectedPointStrategy.FIRST_ACCESSIBLE_POINT)
                {
                    if (agent.IsValidSpeed(points[i].SpeedToReach) && agent.IsValidHeight(points[i].Point.y))
                    {
                        return i;
                    }
                }
                else if (selected < 0 || points[i].SpeedToReach < points[selected].SpeedToReach)
                {
                    selected = i;
                }
            }
            return selected;
        }
    }
}
