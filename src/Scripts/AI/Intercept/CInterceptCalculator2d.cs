using System;

namespace Telvano.SS.AI
{
    // Pursuit on the field plane: where and when a chaser at a fixed top speed meets a runner moving at constant velocity.
    public class CInterceptCalculator2d
    {
        public SVector2d ChaserPosition;
        public double ChaserSpeed;
        public SVector2d RunnerPosition;
        public SVector2d RunnerVelocity;

        // Earliest meeting time, or a negative value when the chaser can never catch the runner.
        public double TimeToInterception
        {
            get
            {
                double dx = RunnerPosition.X - ChaserPosition.X;
                double dy = RunnerPosition.Y - ChaserPosition.Y;
                double a = RunnerVelocity.LengthSquared - ChaserSpeed * ChaserSpeed;
                double b = 2.0 * (dx * RunnerVelocity.X + dy * RunnerVelocity.Y);
                double c = dx * dx + dy * dy;

                if (c < 1e-9)
                {
                    return 0.0;
                }

                if (Math.Abs(a) < 1e-9)
                {
                    return b < 0.0 ? -c / b : -1.0;
                }

                double discriminant = b * b - 4.0 * a * c;
                if (discriminant < 0.0)
                {
                    return -1.0;
                }

                double root = Math.Sqrt(discriminant);
                double t1 = (-b - root) / (2.0 * a);
                double t2 = (-b + root) / (2.0 * a);
                double t = Math.Min(t1, t2);
                if (t < 0.0)
                {
                    t = Math.Max(t1, t2);
                }
                return t >= 0.0 ? t : -1.0;
            }
        }

        public bool InterceptionPossible
        {
            get { return TimeToInterception >= 0.0; }
        }

        public SVector2d InterceptionPoint
        {
            get
            {
                double t = Math.Max(TimeToInterception, 0.0);
                return new SVector2d(RunnerPosition.X + RunnerVelocity.X * t, RunnerPosition.Y + RunnerVelocity.Y * t);
            }
        }

        // The velocity the chaser needs to reach the interception point in time (zero when it is already there).
        public SVector2d ChaserVelocity
        {
            get
            {
                double t = TimeToInterception;
                if (t <= 0.0)
                {
                    return new SVector2d(0.0, 0.0);
                }
                SVector2d point = InterceptionPoint;
                return new SVector2d((point.X - ChaserPosition.X) / t, (point.Y - ChaserPosition.Y) / t);
            }
        }
    }
}
