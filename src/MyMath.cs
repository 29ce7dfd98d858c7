using UnityEngine;

public static class MyMath
{
    /// <summary>
    /// Where value lies between min and max, as 0..1 (clamped).
    /// </summary>
    public static float Normalize(float min, float max, float value)
    {
        if (max == min)
        {
            return (value < min) ? 0f : 1f;
        }
        return Mathf.Clamp01((value - min) / (max - min));
    }

    /// <summary>
    /// Point at t (0..1) on the Bezier curve with the given control points, any number of them
    /// (de Casteljau). The points are not changed.
    /// </summary>
    public static Vector3 BezierCurve(float t, ref Vector3[] points)
    {
        int n = points.Length;
        if (n == 0)
        {
            return Vector3.zero;
        }
        Vector3[] work = new Vector3[n];
        for (int i = 0; i < n; i++)
        {
            work[i] = points[i];
        }
        for (int level = n - 1; level > 0; level--)
        {
            for (int i = 0; i < level; i++)
            {
                work[i] = work[i] * (1f - t) + work[i + 1] * t;
            }
        }
        return work[0];
    }

    /// <summary>
    /// Ease in and out (smoothstep) of t clamped to 0..1; 0 and 1 map to exactly 0 and 1.
    /// </summary>
    public static float EaseTime(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3f - 2f * t);
    }

    /// <summary>
    /// Probability of k events for a Poisson distribution of mean lambda, e^-λ λ^k / k!, worked
    /// out in logs so large k and lambda neither overflow nor underflow early.
    /// </summary>
    public static float Poisson(int k, float lambda)
    {
        if (k < 0 || lambda < 0f)
        {
            return 0f;
        }
        if (lambda == 0f)
        {
            return (k == 0) ? 1f : 0f;
        }
        double logP = k * System.Math.Log(lambda) - lambda;
        for (int i = 2; i <= k; i++)
        {
            logP -= System.Math.Log(i);
        }
        return (float)System.Math.Exp(logP);
    }
}
