using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Samples a piecewise cubic Bezier through the given knots into a dense point list, so a position
/// can be looked up by distance travelled instead of by curve time.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    /// <summary>
    /// Longest allowed gap between neighbouring samples; smaller values give more even spacing but
    /// a longer path list.
    /// </summary>
    private const float MAX_DISTANCE = .01f;

    private float totalDistance;
    struct PathPart
    {
        public int index;

        public Vector2 position;
        public float time;

        public PathPart(int index, Vector2 position, float time)
        {
            this.index = index;
            this.position = position;
            this.time = time;
        }
    }

    //knot locations supplied by knot widgets
    private Vector2[] knots;

    //set with initial point and subsequent calculations
    private Vector2[] firstControlPoints;
    private Vector2[] secondControlPoints;

    //set from precalculated curve values
    private float[] pathDistances;

    private static Vector2 VectorFromAngle(float angle, float magnitude)
    {
        return new Vector2(Mathf.Cos(angle) * magnitude, Mathf.Sin(angle) * magnitude);
    }

    private static float VectorAngle(Vector2 v)
    {
        return Mathf.Atan2(v.y, v.x);
    }

    //true if the segment p1-p2 intersects the segment p3-p4
    private static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        var p = p2 - p1;
        var q = p3 - p4;
        var r = p1 - p3;

        var denom = q.y * r.x - q.x * r.y;
        var U = p.y * q.x - p.x * q.y;
        var S = p.x * r.y - p.y * r.x;
        var d = p.y * q.x - p.x * q.y;

        bool intersect = true;

        if (U == 0f || d == 0f)
        {
            intersect = false;

        }
        else
        {
            if (U > 0)
            {
                if (denom < 0 || denom > U) intersect = false;
            }
            else
            {
                if (denom > 0 || denom < U) intersect = false;
            }

            if (intersect && d > 0)
            {
                if (S < 0 || S > d) intersect = false;
            }
            else
            {
                if (S > 0 || S < d) intersect = false;
            }
        }

        return intersect;
    }

    private List<PathPart> path = new List<PathPart>();

    /// <summary>
    /// Needs at least two knots, because n is knots.Length - 1 and firstControlPoints[0] is
    /// written; one knot gives zero-length arrays and this throws.
    /// </summary>
    public void Initialize(Vector2[] knots, Vector2 firstControlPoint)
    {
        this.knots = knots;

        int n = knots.Length - 1; //number of control points

        firstControlPoints = new Vector2[n];
        secondControlPoints = new Vector2[n];

        firstControlPoints[0] = firstControlPoint;

        //calculate other control points
        for (int i = 1; i < n; i++)
        {
            Vector2 previous = knots[i - 1]; //the previous knot
            Vector2 center = knots[i]; //the center
            Vector2 next = knots[i + 1]; //and the next one

            //direction of the line from the previous knot to the next one
            float centerAngle = VectorAngle((previous - center).normalized + (next - center).normalized) - (Mathf.PI / 2f);

            //tightness tightens or loosens the curvature
            float tightness = .66f;

            //placement of the points can be based on tightness
            Vector2 p = center + VectorFromAngle(centerAngle, (previous - center).magnitude / 2f * tightness);
            // b is p mirrored through the knot; it is used only as the second handle when p would
            // cross the incoming segment.
            Vector2 b = center + VectorFromAngle(centerAngle + Mathf.PI, (previous - center).magnitude / 2f * tightness);

            //fix intersections
            if (!SegmentsIntersect(previous, center, firstControlPoints[i - 1], p))
            {
                //no intersection
                secondControlPoints[i - 1] = p;
                // The outgoing handle sits opposite the incoming one and is scaled by the next
                // segment's length, keeping the tangent direction while letting handle lengths
                // differ.
                firstControlPoints[i] = center + VectorFromAngle(centerAngle + Mathf.PI, (next - center).magnitude / 2f * tightness);
            }
            else
            {
                //there's an intersection; swap the points
                secondControlPoints[i - 1] = b;
                firstControlPoints[i] = center + VectorFromAngle(centerAngle, (next - center).magnitude / 2f * tightness);
            }
        }

        //final control point, based on the previous
        secondControlPoints[n - 1] = (firstControlPoints[n - 1] + knots[n]) / 2f;

        FinalCalculations();
    }

    //need to be re-evaulated if knots or control points change
    private void FinalCalculations()
    {
        // Each segment adds its start knot first, then the subdivided samples in order; the path
        // list therefore stays ordered along the curve. A second Initialize starts a new list.
        path.Clear();
        for (int i = 0; i < knots.Length - 1; i++)
        {
            path.Add(new PathPart(i, knots[i], 0f));

            //time between 0 and 1 for this segment of the spline; 0 is knot p1, 1 is knot p2
            SubdividePath(i, knots[i], 0f, knots[i + 1], 1f);
        }

        // The end knot is stored with index knots.Length - 1, which is one past the last valid
        // segment index.
        path.Add(new PathPart(knots.Length - 1, knots[knots.Length - 1], 1f));

        //calculate distances
        pathDistances = new float[path.Count];

        totalDistance = 0;
        pathDistances[0] = 0;

        // pathDistances holds the running chord length and never decreases, which BinarySearch in
        // GetPointAtDistance needs.
        for (int i = 1; i < path.Count; i++)
        {
            totalDistance += (path[i].position - path[i - 1].position).magnitude;
            pathDistances[i] = totalDistance;
        }
    }
    //Gizmos doesn't work in the editor, but does during play
    void OnDrawGizmos()
    {
        if (knots == null) return;
        var arenaManager = ArenaManager.Instance;
        Gizmos.color = Color.black;
        //draw path
        for (int i = 0; i < path.Count; i += 33)
        {
            float t = pathDistances[i] / totalDistance;
            Gizmos.color = new Color(t, 1, t);
            var point = new Vector3(path[i].position.x, 0, path[i].position.y);
            point.y = arenaManager.GetGroundYValueAtLocation(point);
            Gizmos.DrawSphere(point, 0.1f);
        }
        //draw knots
        Gizmos.color = Color.cyan;
        for (int i = 0; i < knots.Length; i++)
        {
            var point = new Vector3(knots[i].x, 0, knots[i].y);
            point.y = arenaManager.GetGroundYValueAtLocation(point);
            Gizmos.DrawSphere(point, 0.2f);
        }
    }

    public float GetDistance()
    {
        return totalDistance;
    }

    /// <summary>
    /// time is the fraction of the total length, 0 to 1, not the Bezier parameter; for example 0.5
    /// on a 20 unit path looks up distance 10.
    /// </summary>
    public Vector2 GetPointAtTime(float time)
    {
        return GetPointAtDistance(time * totalDistance);
    }

    public Vector2 GetPointAtDistance(float distance)
    {
        //get the index in distancepath where the distance is somewhat close to the value we're looking for
        int i = System.Array.BinarySearch(pathDistances, distance);

        // A negative result is the complement of the first larger element's index.
        if (i > 0)
        {
            //closest value was a point on the spline
            return path[i].position;
        }
        else
        {
            //closest value was not on the spline, add 1 to clean up and
            //flip to end up with the index of the time we're looking for
            i = ~i;

            // i is 0 only when the distance lies before the first sample; negative distances clamp
            // to the start.
            if (i <= 0)
            {
                //point is before the spline's start, return 0
                return path[0].position;
            }
            else if (i >= path.Count)
            {
                //point is past the end, return 1
                return path[path.Count - 1].position;
            }
            else
            {
                /*
                    T____time__________tNext?
                    |________________________________|   
                    Dist  |_______________Distance______|
                          |                |
                         Want               Have
                        Distance           Distance

                    some percentage along the time interval between t and tNext
                    this is the percentage along the distance interval that our point lies
                    this value is the multiplier (interval * percentWithinInterval + firstpoint)
                    converts a distance into a time along the section of the spline between t and tNext

                    Actually t is the pre-time of the interval.
                    Ex: time to go between 0.123 and 0.124 is from T[312] to T[313]

                */

                float distanceInterval = (pathDistances[i] - pathDistances[i - 1]);
                // For example, with neighbours at distances 4.0 and 4.01 and a query of 4.005, the
                // fraction is 0.5, so the curve time is halfway between the two samples' times.
                float percentWithinDistanceInterval = (distance - pathDistances[i - 1]) / distanceInterval;

                var t1 = path[i - 1].time;
                var t2 = path[i].time;

                // At a segment boundary the next sample can have time 0 after a previous time near
                // 1; adding 1 keeps interpolation going forward and evaluates the start segment at
                // t over 1.
                if (t2 < t1)
                {
                    t2 = t2 + 1;
                }

                float time = t1 + (t2 - t1) * percentWithinDistanceInterval;

                return GetLocalPoint(path[i - 1].index, time);

            }
        }
    }

    /// <summary>
    /// Standard cubic Bezier between knots[index] and knots[index + 1], with t from 0 to 1.
    /// </summary>
    private Vector2 GetLocalPoint(int index, float t)
    {
        //point given index and time between 0 and 1, without using the look-up table we created
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            Vector2 p = uuu * knots[index]; //first term
            p += 3 * uu * t * firstControlPoints[index]; //second term
            p += 3 * u * tt * secondControlPoints[index]; //third term
            p += ttt * knots[index + 1]; //fourth term

            return p;
        }
    }

    /// <summary>
    /// Recursive midpoint split: the left half is added before the midpoint and the right half
    /// after, so samples come out in curve order.
    /// </summary>
    private void SubdividePath(int index, Vector2 p1, float t1, Vector2 p2, float t2)
    {
        float timeMid = (t1 + t2) * 0.5f;
        Vector2 mid = GetLocalPoint(index, timeMid);

        //split this interval further if the distance between the points is above a certain value
        if ((p1 - mid).magnitude > MAX_DISTANCE) SubdividePath(index, p1, t1, mid, timeMid);
        path.Add(new PathPart(index, mid, timeMid));

        if ((p2 - mid).magnitude > MAX_DISTANCE) SubdividePath(index, mid, timeMid, p2, t2);

    }
}
