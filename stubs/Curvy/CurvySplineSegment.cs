// Spline package stand-in: CurvySplineSegment, a control point of a CurvySpline (a child object of it)
// and the segment that starts there; it can join a CurvyConnection with control points of other splines
// and name the one its spline leads on to (its follow-up).
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        [SerializeField]
        internal CurvyConnection connection;
        [SerializeField]
        internal CurvySplineSegment followUp;
        [SerializeField]
        internal ConnectionHeadingEnum followUpHeading = ConnectionHeadingEnum.Auto;
        // Bezier handles, offsets from this point in spline space; automatic ones follow the neighbours.
        [SerializeField]
        private bool autoHandles = true;
        [SerializeField]
        private Vector3 handleIn;
        [SerializeField]
        private Vector3 handleOut;

        // Filled by the spline's refresh: local pose, index, distance from the spline start, and the
        // segment's cubic a + b f + c f^2 + d f^3 with its samples and their running arc length.
        internal Vector3 position;
        internal Quaternion rotation;
        internal int index;
        internal float distance;
        internal float length;
        internal Vector3[] samples;
        private float[] sampleDistances;
        private Vector3 a, b, c, d;

        public CurvySpline Spline { get { return transform.parent != null ? transform.parent.GetComponent<CurvySpline>() : null; } }

        public CurvyConnection Connection { get { return connection; } }

        public float Distance { get { Spline.Prepare(); return distance; } }

        public int ControlPointIndex { get { Spline.Prepare(); return index; } }

        /// <summary>
        /// Joins other into this point's connection (or other's, or a new one); with syncPosition /
        /// syncRotation other takes this point's world position / rotation. other becomes the follow-up.
        /// </summary>
        public void ConnectTo(CurvySplineSegment other, bool syncPosition, bool syncRotation, ConnectionHeadingEnum heading)
        {
            if (syncPosition)
                other.transform.position = transform.position;
            if (syncRotation)
                other.transform.rotation = transform.rotation;
            other.Spline.SetDirty();
            var conn = connection ? connection : other.connection;
            if (!conn)
                conn = new GameObject("Connection").AddComponent<CurvyConnection>();
            conn.AddControlPoints(this, other);
            SetFollowUp(other, heading);
        }

        /// <summary>
        /// A null follow-up with Auto heading leaves the choice to the connection.
        /// </summary>
        public void SetFollowUp(CurvySplineSegment controlPoint, ConnectionHeadingEnum heading)
        {
            followUp = controlPoint;
            followUpHeading = heading;
        }

        /// <summary>
        /// Leaves the connection; a connection left with one point is dissolved.
        /// </summary>
        public void Disconnect()
        {
            var conn = connection;
            connection = null;
            followUp = null;
            if (!conn)
                return;
            conn.controlPoints.Remove(this);
            if (conn.controlPoints.Count < 2)
            {
                foreach (var cp in conn.controlPoints)
                    cp.connection = null;
                Destroy(conn.gameObject);
            }
        }

        internal Vector3 HandleIn(Vector3 chord)
        {
            return autoHandles ? -chord / 6 : handleIn;
        }

        internal Vector3 HandleOut(Vector3 chord)
        {
            return autoHandles ? chord / 6 : handleOut;
        }

        #region segment maths

        internal void SetCubic(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            int n = Mathf.Clamp(Mathf.CeilToInt((b + c + d).magnitude), 8, 128);
            samples = new Vector3[n + 1];
            sampleDistances = new float[n + 1];
            samples[0] = a;
            for (int k = 1; k <= n; k++)
            {
                samples[k] = Point((float)k / n);
                sampleDistances[k] = sampleDistances[k - 1] + (samples[k] - samples[k - 1]).magnitude;
            }
            length = sampleDistances[n];
        }

        internal Vector3 Point(float f)
        {
            return a + f * (b + f * (c + f * d));
        }

        internal Vector3 Tangent(float f)
        {
            Vector3 t = b + f * (2 * c + 3 * f * d);
            return t.sqrMagnitude > 0 ? t.normalized : (samples[samples.Length - 1] - a).normalized;
        }

        /// <summary>
        /// Newton steps from f towards the point of this segment nearest to target.
        /// </summary>
        internal float NearestLocalF(Vector3 target, float f)
        {
            for (int i = 0; i < 4; i++)
            {
                Vector3 offset = Point(f) - target;
                Vector3 d1 = b + f * (2 * c + 3 * f * d);
                float slope = Vector3.Dot(d1, d1) + Vector3.Dot(offset, 2 * c + 6 * f * d);
                if (slope <= 0)
                    break;
                f = Mathf.Clamp01(f - Vector3.Dot(offset, d1) / slope);
            }
            return f;
        }

        internal float LocalFToDistance(float f)
        {
            int n = samples.Length - 1;
            int k = Mathf.Min((int)(f * n), n - 1);
            return Mathf.Lerp(sampleDistances[k], sampleDistances[k + 1], f * n - k);
        }

        internal float DistanceToLocalF(float dist)
        {
            int n = samples.Length - 1;
            int k = 0;
            while (k < n - 1 && sampleDistances[k + 1] < dist)
                k++;
            float span = sampleDistances[k + 1] - sampleDistances[k];
            return (k + (span > 0 ? Mathf.Clamp01((dist - sampleDistances[k]) / span) : 0)) / n;
        }

        #endregion
    }
}
