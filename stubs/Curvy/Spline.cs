// Stand-in for the Curvy spline asset (third-party, not served by any registry): a spline is its child
// transforms joined into a closed polyline; a walker moves along it at Speed and faces along it; the
// path mesh builder keeps the width it last built.
using System.Linq;
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
    Vector3[] Points => transform.children.Select(c => c.position).ToArray();

    public float Length
    {
        get
        {
            var points = Points;
            return points.Select((p, i) => Vector3.Distance(p, points[(i + 1) % points.Length])).Sum();
        }
    }

    /// <summary>The position and direction at a distance along the closed line, taken modulo its length.</summary>
    public Vector3 Sample(float distance, out Vector3 direction)
    {
        var points = Points;
        float length = Length, d = ((distance % length) + length) % length;
        for (int i = 0; ; i++)
        {
            Vector3 from = points[i % points.Length], to = points[(i + 1) % points.Length];
            float segment = Vector3.Distance(from, to);
            if (d <= segment || i >= points.Length - 1)
            {
                direction = (to - from).normalized;
                return from + direction * d;
            }
            d -= segment;
        }
    }
}

public class SplineWalkerDistance : MonoBehaviour
{
    public CurvySpline Spline;
    public float Speed;
    public float Distance;

    void Update()
    {
        Distance += Speed * Time.deltaTime;
        if (!Spline) return;
        transform.position = Spline.Sample(Distance, out var direction);
        transform.rotation = Quaternion.LookRotation(direction);
    }
}

public class SplinePathMeshBuilder : MonoBehaviour
{
    public float CapWidth;
    public float BuiltWidth;
    public int Builds;

    public void Refresh()
    {
        BuiltWidth = CapWidth;
        Builds++;
    }
}
