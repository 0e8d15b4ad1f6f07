// Replacement for WhiteCat.Paths' Path and Location (WhiteCat Paths is not here): real path math by sampling each segment.
// Points are kept in the path's local space; Space.World answers go through the path's transform. Lengths are arc lengths.
using System;
using UnityEngine;

namespace WhiteCat.Paths
{
    // A place on a path: the segment index and the curve parameter (0..1) inside that segment.
    public struct Location
    {
        public int index;
        public float time;

        public Location(int index, float time)
        {
            this.index = index;
            this.time = time;
        }
    }

    public abstract class Path : MonoBehaviour
    {
        const int SamplesPerSegment = 64;
        const int RefineSteps = 24;

        protected abstract int segmentCount { get; }

        protected abstract Vector3 GetSegmentPoint(int segment, float time);

        public abstract void Reset();

        public float length
        {
            get
            {
                float total = 0f;
                for (int s = 0; s < segmentCount; s++)
                    total += SegmentLength(s, 1f, Space.World);
                return total;
            }
        }

        public Vector3 GetPoint(Location location, Space space = Space.World)
        {
            Vector3 local = GetSegmentPoint(location.index, Mathf.Clamp01(location.time));
            return space == Space.World ? transform.TransformPoint(local) : local;
        }

        public float GetLength(Location location, Space space = Space.World)
        {
            float total = 0f;
            for (int s = 0; s < location.index; s++)
                total += SegmentLength(s, 1f, space);
            return total + SegmentLength(location.index, Mathf.Clamp01(location.time), space);
        }

        // startIndex is the search's starting segment in the library; lengths here are always measured from the path start.
        public Location GetLocationByLength(float length, int startIndex = -1, Space space = Space.World)
        {
            float remaining = Mathf.Max(0f, length);
            for (int s = 0; s < segmentCount; s++)
            {
                Vector3 previous = Point(s, 0f, space);
                for (int i = 1; i <= SamplesPerSegment; i++)
                {
                    Vector3 next = Point(s, (float)i / SamplesPerSegment, space);
                    float step = Vector3.Distance(previous, next);
                    if (step >= remaining && step > 0f)
                        return new Location(s, (i - 1 + remaining / step) / SamplesPerSegment);
                    remaining -= step;
                    previous = next;
                }
            }
            return new Location(Math.Max(0, segmentCount - 1), 1f);
        }

        // step: the spacing of the first coarse search along each segment, before it is refined.
        public Location GetClosestLocation(Vector3 point, float step = 1f, Space space = Space.World)
        {
            Location best = new Location(0, 0f);
            float bestDistance = float.MaxValue;
            for (int s = 0; s < segmentCount; s++)
            {
                int samples = Mathf.Clamp((int)Math.Ceiling(SegmentLength(s, 1f, space) / Mathf.Max(step, 0.001f)), 8, 1024);
                for (int i = 0; i <= samples; i++)
                {
                    float t = (float)i / samples;
                    float d = (Point(s, t, space) - point).sqrMagnitude;
                    if (d < bestDistance)
                    {
                        bestDistance = d;
                        best = new Location(s, t);
                    }
                }
                float lo = Mathf.Max(0f, best.time - 1f / samples);
                float hi = Mathf.Min(1f, best.time + 1f / samples);
                if (best.index != s)
                    continue;
                for (int r = 0; r < RefineSteps; r++)
                {
                    float a = lo + (hi - lo) / 3f;
                    float b = hi - (hi - lo) / 3f;
                    if ((Point(s, a, space) - point).sqrMagnitude < (Point(s, b, space) - point).sqrMagnitude)
                        hi = b;
                    else
                        lo = a;
                }
                float refined = (lo + hi) * 0.5f;
                float refinedDistance = (Point(s, refined, space) - point).sqrMagnitude;
                if (refinedDistance < bestDistance)
                {
                    bestDistance = refinedDistance;
                    best = new Location(s, refined);
                }
            }
            return best;
        }

        public Location[] GetClosestLocations(Vector3[] points, float step = 1f, Space space = Space.World)
        {
            var locations = new Location[points.Length];
            for (int i = 0; i < points.Length; i++)
                locations[i] = GetClosestLocation(points[i], step, space);
            return locations;
        }

        Vector3 Point(int segment, float time, Space space)
        {
            return GetPoint(new Location(segment, time), space);
        }

        float SegmentLength(int segment, float toTime, Space space)
        {
            if (segment < 0 || segment >= segmentCount)
                return 0f;
            int samples = Mathf.Max(1, (int)Math.Ceiling(SamplesPerSegment * toTime));
            float total = 0f;
            Vector3 previous = Point(segment, 0f, space);
            for (int i = 1; i <= samples; i++)
            {
                Vector3 next = Point(segment, toTime * i / samples, space);
                total += Vector3.Distance(previous, next);
                previous = next;
            }
            return total;
        }
    }
}
