// Spline package stand-in: CurvySpline, a spline through its child control points (CurvySplineSegment),
// Linear, Catmull-Rom (TCB taken as Catmull-Rom) or Bezier as Interpolation says. Everything is in the
// spline's local space. TF runs 0..1 with an equal share per segment; distances are arc length, from a
// table sampled when the control points change.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
        [SerializeField]
        private CurvyInterpolation interpolation = CurvyInterpolation.CatmullRom;
        [SerializeField]
        private bool checkTransform = true;
        // Control points are never pooled here; the flag is only kept.
        [SerializeField]
        private bool usePooling = true;

        private readonly List<CurvySplineSegment> controlPoints = new List<CurvySplineSegment>();
        private bool dirty = true;
        private int segmentCount;
        private float length;

        public CurvyInterpolation Interpolation { get { return interpolation; } }

        /// <summary>
        /// While true, moved control points are picked up by the next call; when false only added or
        /// removed control points are.
        /// </summary>
        public bool CheckTransform { set { checkTransform = value; } }

        public bool UsePooling { set { usePooling = value; } }

        /// <summary>
        /// Ready as soon as it has two control points: the segments are built on first use.
        /// </summary>
        public bool IsInitialized { get { Prepare(); return segmentCount > 0; } }

        public float Length { get { Prepare(); return length; } }

        public List<CurvySplineSegment> ControlPoints { get { Prepare(); return controlPoints; } }

        public int ControlPointCount { get { return ControlPoints.Count; } }

        public CurvySplineSegment this[int index] { get { return ControlPoints[index]; } }

        public CurvySplineSegment FirstVisibleControlPoint { get { return ControlPointCount > 0 ? controlPoints[0] : null; } }

        public CurvySplineSegment LastVisibleControlPoint { get { return ControlPointCount > 0 ? controlPoints[controlPoints.Count - 1] : null; } }

        /// <summary>
        /// The spline the last control point leads on to: its follow-up, or with no follow-up and Auto
        /// heading the connected spline that starts there.
        /// </summary>
        public CurvySpline NextSpline
        {
            get
            {
                var last = LastVisibleControlPoint;
                if (last.followUp)
                    return last.followUp.Spline;
                if (last.followUpHeading != ConnectionHeadingEnum.Auto || !last.connection)
                    return null;
                foreach (var cp in last.connection.OtherControlPoints(last))
                    if (cp == cp.Spline.FirstVisibleControlPoint)
                        return cp.Spline;
                return null;
            }
        }

        #region TF and distance

        public Vector3 Interpolate(float tf)
        {
            float f;
            return SegmentAt(tf, out f).Point(f);
        }

        public Vector3 InterpolateByDistance(float distance)
        {
            return Interpolate(DistanceToTF(distance));
        }

        /// <summary>
        /// position is the point at tf; the tangent comes from the curve itself.
        /// </summary>
        public Vector3 GetTangent(float tf, Vector3 position)
        {
            return GetTangentFast(tf);
        }

        public Vector3 GetTangentFast(float tf)
        {
            float f;
            return SegmentAt(tf, out f).Tangent(f);
        }

        /// <summary>
        /// Looks along the tangent, up turning from one control point's up to the next.
        /// </summary>
        public Quaternion GetOrientationFast(float tf)
        {
            float f;
            var seg = SegmentAt(tf, out f);
            var up = Quaternion.Slerp(seg.rotation, controlPoints[seg.index + 1].rotation, f) * Vector3.up;
            return Quaternion.LookRotation(seg.Tangent(f), up);
        }

        public CurvySplineSegment TFToSegment(float tf)
        {
            float f;
            return SegmentAt(tf, out f);
        }

        public float TFToDistance(float tf)
        {
            float f;
            var seg = SegmentAt(tf, out f);
            return seg.distance + seg.LocalFToDistance(f);
        }

        float DistanceToTF(float distance)
        {
            Prepare();
            distance = Mathf.Clamp(distance, 0, length);
            int i = 0;
            while (i < segmentCount - 1 && controlPoints[i + 1].distance <= distance)
                i++;
            return (i + controlPoints[i].DistanceToLocalF(distance - controlPoints[i].distance)) / segmentCount;
        }

        /// <summary>
        /// Walks distance in the sign of direction from tf; Clamp stops at the ends, Loop wraps round,
        /// PingPong turns back and flips direction.
        /// </summary>
        public Vector3 MoveBy(ref float tf, ref int direction, float distance, CurvyClamping clamping)
        {
            float d = TFToDistance(tf) + distance * direction;
            switch (clamping)
            {
                case CurvyClamping.Loop:
                    d -= Mathf.FloorToInt(d / length) * length;
                    break;
                case CurvyClamping.PingPong:
                    if (d < 0 || d > length)
                    {
                        d = d < 0 ? -d : 2 * length - d;
                        direction = -direction;
                    }
                    break;
            }
            tf = DistanceToTF(d);
            return Interpolate(tf);
        }

        public float GetNearestPointTF(Vector3 localPosition)
        {
            Vector3 nearest;
            return GetNearestPointTF(localPosition, out nearest);
        }

        public float GetNearestPointTF(Vector3 localPosition, out Vector3 nearestPoint)
        {
            return GetNearestPointTF(localPosition, out nearestPoint, 0, -1);
        }

        /// <summary>
        /// Searches segments startSegment..endSegment (-1: the last) on the sampled polyline, then on the
        /// curve itself; a point beyond an end gives exactly 0 or 1.
        /// </summary>
        public float GetNearestPointTF(Vector3 localPosition, out Vector3 nearestPoint, int startSegment, int endSegment)
        {
            Prepare();
            if (endSegment < 0)
                endSegment = segmentCount - 1;
            float best = float.MaxValue;
            int bestSegment = startSegment;
            float bestF = 0;
            for (int s = startSegment; s <= endSegment; s++)
            {
                var points = controlPoints[s].samples;
                int n = points.Length - 1;
                for (int k = 0; k < n; k++)
                {
                    Vector3 chord = points[k + 1] - points[k];
                    float t = chord.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(localPosition - points[k], chord) / chord.sqrMagnitude) : 0;
                    float sqr = (points[k] + chord * t - localPosition).sqrMagnitude;
                    if (sqr < best)
                    {
                        best = sqr;
                        bestSegment = s;
                        bestF = (k + t) / n;
                    }
                }
            }
            var seg = controlPoints[bestSegment];
            bestF = seg.NearestLocalF(localPosition, bestF);
            nearestPoint = seg.Point(bestF);
            return (bestSegment + bestF) / segmentCount;
        }

        /// <summary>
        /// Reads T from the control point starting the segment at tf and the next one, and blends them
        /// by the position inside the segment.
        /// </summary>
        public U InterpolateMetadata<T, U>(float tf) where T : ICurvyInterpolatableMetadata<U>
        {
            float f;
            var seg = SegmentAt(tf, out f);
            T a = seg.GetComponent<T>();
            if (a == null)
                return default(U);
            T b = controlPoints[seg.index + 1].GetComponent<T>();
            return a.Interpolate(b == null ? a : b, f);
        }

        #endregion

        #region refresh

        CurvySplineSegment SegmentAt(float tf, out float localF)
        {
            Prepare();
            float x = Mathf.Clamp01(tf) * segmentCount;
            int i = Mathf.Min((int)x, segmentCount - 1);
            localF = x - i;
            return controlPoints[i];
        }

        internal void SetDirty()
        {
            dirty = true;
        }

        /// <summary>
        /// Rebuilds the segments when control points were added, removed or (with CheckTransform)
        /// moved since the last call.
        /// </summary>
        internal void Prepare()
        {
            if (!dirty)
            {
                int i = 0;
                foreach (Transform child in transform)
                {
                    var cp = child.GetComponent<CurvySplineSegment>();
                    if (cp == null)
                        continue;
                    if (i == controlPoints.Count || controlPoints[i] != cp
                        || checkTransform && (cp.transform.localPosition != cp.position || !cp.transform.localRotation.Equals(cp.rotation)))
                    {
                        dirty = true;
                        break;
                    }
                    i++;
                }
                dirty |= i != controlPoints.Count;
            }
            if (dirty)
                Refresh();
        }

        void Refresh()
        {
            dirty = false;
            controlPoints.Clear();
            foreach (Transform child in transform)
            {
                var cp = child.GetComponent<CurvySplineSegment>();
                if (cp != null)
                {
                    cp.index = controlPoints.Count;
                    cp.position = child.localPosition;
                    cp.rotation = child.localRotation;
                    controlPoints.Add(cp);
                }
            }
            segmentCount = Mathf.Max(0, controlPoints.Count - 1);
            length = 0;
            for (int i = 0; i < controlPoints.Count; i++)
            {
                var cp = controlPoints[i];
                cp.distance = length;
                if (i < segmentCount)
                {
                    Vector3 p1 = cp.position, p2 = controlPoints[i + 1].position;
                    if (interpolation == CurvyInterpolation.Linear)
                        cp.SetCubic(p1, p2 - p1, Vector3.zero, Vector3.zero);
                    else
                    {
                        // Catmull-Rom; a missing outer neighbour is mirrored. Bezier runs through each
                        // point's handles, by default the Catmull-Rom tangents / 3, which gives the same curve.
                        Vector3 p0 = i > 0 ? controlPoints[i - 1].position : 2 * p1 - p2;
                        Vector3 p3 = i + 2 < controlPoints.Count ? controlPoints[i + 2].position : 2 * p2 - p1;
                        Vector3 b0 = p1, b3 = p2;
                        Vector3 b1 = p1 + (interpolation == CurvyInterpolation.Bezier ? cp.HandleOut(p2 - p0) : (p2 - p0) / 6);
                        Vector3 b2 = p2 + (interpolation == CurvyInterpolation.Bezier ? controlPoints[i + 1].HandleIn(p3 - p1) : (p1 - p3) / 6);
                        cp.SetCubic(b0, 3 * (b1 - b0), 3 * (b0 - 2 * b1 + b2), 3 * (b1 - b2) + b3 - b0);
                    }
                    length += cp.length;
                }
            }
        }

        #endregion
    }
}
