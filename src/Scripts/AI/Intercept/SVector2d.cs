namespace Telvano.SS.AI
{
    // A 2D vector in double precision, on the field plane (X = world x, Y = world z).
    public struct SVector2d
    {
        public double X;
        public double Y;

        public SVector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double LengthSquared
        {
            get { return X * X + Y * Y; }
        }

        public double Length
        {
            get { return System.Math.Sqrt(LengthSquared); }
        }
    }
}
