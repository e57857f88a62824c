// Stand-in for the Bezier Curve Editor asset: a curve through its points (objects with a BezierPoint, each with
// two handles), segment by segment cubic, quadratic or straight as the handles are set; GetPointAt walks the
// curve by its length. Real curve math.
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    public int resolution = 30;
    public bool close;
    [SerializeField]
    private BezierPoint[] points = new BezierPoint[0];

    /// <summary>The curve's length, summed over its segments.</summary>
    public float length
    {
        get
        {
            float total = 0f;
            for (int i = 0; i < points.Length - 1; i++)
                total += ApproximateLength(points[i], points[i + 1], resolution);
            if (close && points.Length > 1)
                total += ApproximateLength(points[points.Length - 1], points[0], resolution);
            return total;
        }
    }

    /// <summary>The point at t (0..1) of the curve's length.</summary>
    public Vector3 GetPointAt(float t)
    {
        if (t <= 0f) return points[0].position;
        if (t >= 1f) return close ? points[0].position : points[points.Length - 1].position;
        float total = length;
        float done = 0f;
        int segments = close ? points.Length : points.Length - 1;
        for (int i = 0; i < segments; i++)
        {
            BezierPoint p1 = points[i];
            BezierPoint p2 = points[(i + 1) % points.Length];
            float share = ApproximateLength(p1, p2, resolution) / total;
            if (done + share > t || i == segments - 1)
                return GetPoint(p1, p2, share > 0f ? (t - done) / share : 0f);
            done += share;
        }
        return points[0].position;
    }

    /// <summary>The point at t of the segment from p1 to p2: cubic with both handles, quadratic with one, else straight.</summary>
    public static Vector3 GetPoint(BezierPoint p1, BezierPoint p2, float t)
    {
        if (p1.handle2 != Vector3.zero)
        {
            if (p2.handle1 != Vector3.zero)
                return GetCubicCurvePoint(p1.position, p1.globalHandle2, p2.globalHandle1, p2.position, t);
            return GetQuadraticCurvePoint(p1.position, p1.globalHandle2, p2.position, t);
        }
        if (p2.handle1 != Vector3.zero)
            return GetQuadraticCurvePoint(p1.position, p2.globalHandle1, p2.position, t);
        return GetLinearPoint(p1.position, p2.position, t);
    }

    public static Vector3 GetCubicCurvePoint(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t)
    {
        t = Mathf.Clamp01(t);
        float u = 1f - t;
        return u * u * u * p1 + 3f * u * u * t * p2 + 3f * u * t * t * p3 + t * t * t * p4;
    }

    public static Vector3 GetQuadraticCurvePoint(Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float u = 1f - t;
        return u * u * p1 + 2f * u * t * p2 + t * t * p3;
    }

    public static Vector3 GetLinearPoint(Vector3 p1, Vector3 p2, float t)
    {
        return p1 + (p2 - p1) * Mathf.Clamp01(t);
    }

    /// <summary>The segment's length, measured along resolution straight steps.</summary>
    public static float ApproximateLength(BezierPoint p1, BezierPoint p2, int resolution = 10)
    {
        float total = 0f;
        Vector3 last = p1.position;
        for (int i = 1; i <= resolution; i++)
        {
            Vector3 current = GetPoint(p1, p2, (float)i / resolution);
            total += (current - last).magnitude;
            last = current;
        }
        return total;
    }
}

/// <summary>A point of a curve, where its object is, with its handles relative to it.</summary>
public class BezierPoint : MonoBehaviour
{
    public Vector3 handle1;
    public Vector3 handle2;

    public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    public Vector3 globalHandle1 { get { return transform.TransformPoint(handle1); } }
    public Vector3 globalHandle2 { get { return transform.TransformPoint(handle2); } }
}
