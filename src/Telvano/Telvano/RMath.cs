using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano
{
    public static class RMath
    {
        public static float Remap(float value, float _min, float _max, float _newMin, float _newMax)
        {
            return _newMin + (value - _min) * (_newMax - _newMin) / (_max - _min);
        }

        public static float RemapClamped(float value, float _min, float _max, float _newMin, float _newMax)
        {
            float t = Mathf.Clamp01((value - _min) / (_max - _min));
            return _newMin + (_newMax - _newMin) * t;
        }

        public static bool Similar(float a, float b, float tolerance)
        {
            return Mathf.Abs(a - b) <= tolerance;
        }

        private static float EasingIn_Sin(float t)
        {
            return 1f - (float)Math.Cos(t * Math.PI * 0.5);
        }

        public static float EasingOut_Sin(float t)
        {
            return (float)Math.Sin(t * Math.PI * 0.5);
        }

        public static float EasingInOut_Sin(float t)
        {
            return 0.5f - 0.5f * (float)Math.Cos(t * Math.PI);
        }

        public static float EasedLerp(float from, float to, float t, EasingType easing)
        {
            t = Mathf.Clamp01(t);
            switch (easing)
            {
                case EasingType.SinIn:
                    t = EasingIn_Sin(t);
                    break;
                case EasingType.SinOut:
                    t = EasingOut_Sin(t);
                    break;
                case EasingType.SinInOut:
                    t = EasingInOut_Sin(t);
                    break;
            }
            return from + (to - from) * t;
        }

        public static float AngleSigned(Vector3 from, Vector3 to, Vector3 axis)
        {
            float sin = Vector3.Dot(axis, Vector3.Cross(from, to));
            return (float)Math.Atan2(sin, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
        }

        public static void RoundVector3(ref Vector3 vector, int decimals)
        {
            vector.x = (float)Math.Round(vector.x, decimals);
            vector.y = (float)Math.Round(vector.y, decimals);
            vector.z = (float)Math.Round(vector.z, decimals);
        }

        public static void RoundVector3(ref Vector3? vector, int decimals)
        {
            if (vector.HasValue)
            {
                Vector3 value = vector.Value;
                RoundVector3(ref value, decimals);
                vector = value;
            }
        }

        public static Vector3 TransformPointUnscaled(Transform transform, Vector3 point)
        {
            return transform.position + transform.rotation * point;
        }

        public static Vector3 GetClosestPointFromLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 line = lineEnd - lineStart;
            float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / line.sqrMagnitude);
            return lineStart + line * t;
        }

        public static Transform GetClosestTo2D(Vector3 position, Transform[] candidates)
        {
            Transform closest = null;
            float minDist = Mathf.Infinity;
            foreach (Transform candidate in candidates)
            {
                float dist = ((Vector2)candidate.position - (Vector2)position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    closest = candidate;
                }
            }
            return closest;
        }

        public static Vector3 GetPlaneIntersection(Vector3 screenPos, Plane plane, Camera camera)
        {
            Ray ray = camera.ScreenPointToRay(screenPos);
            float enter;
            if (plane.Raycast(ray, out enter))
            {
                return ray.GetPoint(enter);
            }
            return Vector3.zero;
        }

        public static List<Vector3> SubdivideChaikin(List<Vector3> points, int iterations)
        {
            List<Vector3> result = new List<Vector3>(points);
            for (int it = 0; it < iterations && result.Count > 1; it++)
            {
                List<Vector3> next = new List<Vector3>(result.Count * 2);
                next.Add(result[0]);
                for (int i = 0; i < result.Count - 1; i++)
                {
                    next.Add(Vector3.Lerp(result[i], result[i + 1], 0.25f));
                    next.Add(Vector3.Lerp(result[i], result[i + 1], 0.75f));
                }
                next.Add(result[result.Count - 1]);
                result = next;
            }
            return result;
        }
    }
}
