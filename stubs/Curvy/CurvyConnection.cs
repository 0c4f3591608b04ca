// Spline package stand-in: CurvyConnection, the control points of several splines that meet at one
// junction (each point's Connection names it).
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvyConnection : MonoBehaviour
    {
        [SerializeField]
        internal List<CurvySplineSegment> controlPoints = new List<CurvySplineSegment>();

        /// <summary>
        /// The joined points other than source, in the order they joined; destroyed ones are left out.
        /// </summary>
        public List<CurvySplineSegment> OtherControlPoints(CurvySplineSegment source)
        {
            var result = new List<CurvySplineSegment>();
            foreach (var cp in controlPoints)
                if (cp && cp != source)
                    result.Add(cp);
            return result;
        }

        /// <summary>
        /// A point still in another connection leaves that one first.
        /// </summary>
        public void AddControlPoints(params CurvySplineSegment[] points)
        {
            foreach (var cp in points)
            {
                if (cp.connection == this)
                    continue;
                if (cp.connection)
                    cp.Disconnect();
                controlPoints.Add(cp);
                cp.connection = this;
            }
        }
    }
}
