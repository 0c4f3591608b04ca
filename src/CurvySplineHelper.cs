/*
 * Static helpers for walking chains of Curvy splines joined end to start by control-point
 * connections: the next spline hangs off a spline's last visible control point and the previous
 * one off its first. World positions are moved into each spline's local space, projected to a TF
 * (0 at the start, 1 at the end) and turned into arc distance along that spline. Distances that
 * cross splines are built by adding whole spline lengths while following GetNextSpline or
 * GetPreviousSpline, with counters capping each walk. Lane and Chunk supply the left, right and
 * center splines that the connect and disconnect helpers join or split.
 */
using FluffyUnderware.Curvy;
using System.Collections.Generic;
using UnityEngine;

public static class CurvySplineHelper
{
    public enum ConnectChunkIndex
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Keeps stepping to the connected spline while position projects onto the far end of the
    /// current one (TF 1 for direction 1, TF 0 otherwise) and returns the first spline where it
    /// lands inside. Example: direction 1, position 3 units into the second spline: the first gives
    /// TF 1, so its last control point's connection is followed, and the second gives TF below 1
    /// and is returned. After maxLoopCount steps the last spline reached is returned; a missing
    /// connection returns null.
    /// </summary>
    public static CurvySpline SearchSplineLoop(CurvySpline startSpline, Vector3 position, int direction, int maxLoopCount = 5)
    {
        float t = 0;
        int count = maxLoopCount;
        CurvySpline nextSpline = startSpline;
        float targetTF = direction == 1 ? 1 : 0;
        while (count > 0)
        {
            count--;
            Vector3 tfPosition;
            Vector3 localPosition = nextSpline.transform.InverseTransformPoint(position);
            t = nextSpline.GetNearestPointTF(localPosition, out tfPosition);
            if (!MathUtility.Approximately(t, targetTF))
                break;

            CurvySplineSegment lastCP = direction == 1 ? nextSpline.LastVisibleControlPoint : nextSpline.FirstVisibleControlPoint;
            CurvyConnection conn = lastCP.Connection;
            if (conn == null)
            {
                Debug.LogError("Search Spline Fail!");
                return null;
            }
            // Only the first other control point listed by the connection is followed.
            CurvySplineSegment cp = conn.OtherControlPoints(lastCP)[0];
            nextSpline = cp.Spline;
        }
        return nextSpline;
    }

    /// <summary>
    /// Sums all of startSpline, every whole spline between, and targetPosition's offset on
    /// targetSpline; startPosition's own offset is written to distanceDiff instead of subtracted.
    /// Example: start 4 into a 10-unit spline, one 20-unit spline between, target 6 into the third:
    /// returns 36, distanceDiff 4.
    /// </summary>
    public static float CalculateLevelLength(ref float distanceDiff, CurvySpline startSpline, CurvySpline targetSpline,
    Vector3 startPosition, Vector3 targetPosition)
    {
        if (startSpline == null || targetSpline == null)
            return 0;
        int count = 50;
        distanceDiff = GetDistanceByPosition(startPosition, startSpline);
        float distance = startSpline.Length;
        CurvySpline nextSpline = GetNextSpline(startSpline);
        // The walk begins at the spline after startSpline even when both are the same; after 50
        // steps or a chain end without reaching targetSpline, only the lengths summed so far are
        // returned.
        while (nextSpline != targetSpline && count > 0 && nextSpline)
        {
            count--;
            distance += nextSpline.Length;
            nextSpline = GetNextSpline(nextSpline);
        }
        if (nextSpline == targetSpline)
        {
            distance += GetDistanceByPosition(targetPosition, targetSpline);

        }
        return distance;
    }

    /// <summary>
    /// Backward counterpart: startPosition's offset into startSpline, plus each whole spline
    /// reached through GetPreviousSpline, plus the part of targetSpline after targetPosition.
    /// Example: start 4 in, one 20-unit spline before it, target 6 into a 10-unit spline: 4 + 20 +
    /// 4 = 28.
    /// </summary>
    public static float CalculateLengthPrevious(CurvySpline startSpline, CurvySpline targetSpline,
       Vector3 startPosition, Vector3 targetPosition)
    {
        if (startSpline == null || targetSpline == null)
            return 0;
        int count = 50;
        float startDistacne = GetDistanceByPosition(startPosition, startSpline);
        float distance = startDistacne;
        CurvySpline previousSpline = GetPreviousSpline(startSpline);
        while (previousSpline != targetSpline && count > 0 && previousSpline)
        {
            count--;
            distance += previousSpline.Length;
            previousSpline = GetPreviousSpline(previousSpline);
        }
        if (previousSpline == targetSpline)
        {
            distance += targetSpline.Length - GetDistanceByPosition(targetPosition, targetSpline);
        }
        return distance;
    }

    /// <summary>
    /// Keeps the spline whose nearest curve point has the smallest squared distance, measured in
    /// each spline's local units; an empty sequence returns null.
    /// </summary>
    public static CurvySpline FindClosestSpline(Vector3 position, IEnumerable<CurvySpline> splines)
    {
        double minDistance = double.MaxValue;
        CurvySpline nextSpline = null;
        int splineIndex = 0;
        foreach (var spline in splines)
        {
            Vector3 tfPosition;
            Vector3 localPosition = spline.transform.InverseTransformPoint(position);
            float t = spline.GetNearestPointTF(localPosition, out tfPosition);
            double sqrMagnitude = (tfPosition - localPosition).sqrMagnitude;
            if (sqrMagnitude < minDistance)
            {
                minDistance = sqrMagnitude;
                nextSpline = spline;
            }
        }
        return nextSpline;
    }

    /// <summary>
    /// Appends each active Lane's left, right and own CurvySpline, skipping ones already in
    /// splineList; existing entries stay.
    /// </summary>
    public static void GetAllLaneSplineInChunk(Chunk chunk, List<CurvySpline> splineList)
    {
        Lane[] allLanes = chunk.GetComponentsInChildren<Lane>();
        for (int i = 0; i < allLanes.Length; ++i)
        {
            Lane lane = allLanes[i];
            if (lane.leftSpline && !splineList.Contains(lane.leftSpline))
                splineList.Add(lane.leftSpline);
            if (lane.rightSpline && !splineList.Contains(lane.rightSpline))
                splineList.Add(lane.rightSpline);

            CurvySpline spline = lane.GetComponent<CurvySpline>();
            if (spline && !splineList.Contains(spline))
                splineList.Add(spline);
        }

    }

    /// <summary>
    /// Tests from, then each of splines in order, returning the first where position projects below
    /// TF 1 and within a squared distance of 40000 (200 units) of the curve. totalDistance adds
    /// each skipped spline's full length plus the arc distance on the returned one; splineIndex is
    /// 0 when from matches and counts entries of splines otherwise. With no match it logs and
    /// returns the last of splines.
    /// </summary>
    public static CurvySpline GetNeanestSpline(Vector3 position, CurvySpline from, IEnumerable<CurvySpline> splines, out int splineIndex, out float totalDistance)
    {
        float minDistance = 40000;
        float defaultTF = 1;
        totalDistance = 0;
        splineIndex = 0;
        Vector3 tfPosition;
        Vector3 localPosition = from.transform.InverseTransformPoint(position);
        float t = from.GetNearestPointTF(localPosition, out tfPosition);
        Vector3 outPosition = from.Interpolate(t);
        float alt = (outPosition - localPosition).sqrMagnitude;
        // TF 1 means the position projects past this spline's end, so the search moves on.
        if (!Mathf.Approximately(t, defaultTF) && alt < minDistance)
        {
            totalDistance += from.TFToDistance(t);
            return from;
        }
        totalDistance += from.Length;
        CurvySpline nextSpline = null;
        foreach (var spline in splines)
        {
            nextSpline = spline;
            localPosition = spline.transform.InverseTransformPoint(position);
            t = spline.GetNearestPointTF(localPosition, out tfPosition);
            splineIndex++;
            outPosition = spline.Interpolate(t);
            alt = (outPosition - localPosition).sqrMagnitude;
            if (!Mathf.Approximately(t, defaultTF) && alt < minDistance)
            {
                totalDistance += spline.TFToDistance(t);
                return spline;
            }
            totalDistance += spline.Length;
        }
        Debug.LogError("Can't find valid spline");
        return nextSpline;
    }

    /// <summary>
    /// The value returned is a TF, not an arc length.
    /// </summary>
    public static float GetTFByPosition(Vector3 position, CurvySpline spline)
    {
        Vector3 localPosition = spline.transform.InverseTransformPoint(position);
        float distance = spline.GetNearestPointTF(localPosition);
        return distance;
    }

    /// <summary>
    /// Signed arc distance from position to seg: positive when seg lies ahead, negative when
    /// behind. Example for the TF 0 case: seg 30 into its spline, position 10 into a 40-unit
    /// previous spline: 30 + (40 - 10) = 60.
    /// </summary>
    public static float GetDistanceByPositionOnSafePoint(Vector3 position, CurvySplineSegment seg)
    {
        float distance = CurvySplineHelper.GetTFByPosition(position, seg.Spline);
        // TF pinned at 1 means the position projects past the end, so the distance is measured
        // from the segment to the end plus into the next spline, negative as the safe point lies
        // behind.
        if (MathUtility.Approximately(distance, 1))
        {
            CurvySpline neighbourSpline = CurvySplineHelper.GetNextSpline(seg.Spline);
            float d1 = seg.Spline.Length - seg.Distance;
            distance = CurvySplineHelper.GetTFByPosition(position, neighbourSpline);
            float d2 = neighbourSpline.TFToDistance(distance);
            // The error is only logged; the computed value is still returned.
            if (MathUtility.Approximately(distance, 1))
            {
                Debug.LogError("Can't find correct spline , the distance calculated error");
            }
            return -(d1 + d2);
        }

        if (MathUtility.Approximately(distance, 0))
        {
            CurvySpline neighbourSpline = CurvySplineHelper.GetPreviousSpline(seg.Spline);
            float d2 = seg.Distance;
            distance = CurvySplineHelper.GetTFByPosition(position, neighbourSpline);
            float d1 = neighbourSpline.TFToDistance(distance);
            if (MathUtility.Approximately(distance, 0))
            {
                Debug.LogError("Can't find correct spline , the distance calculated error");
            }
            return d2 + (neighbourSpline.Length - d1);
        }

        return seg.Distance - seg.Spline.TFToDistance(distance);
    }

    /// <summary>
    /// Arc distance from the start of spline to the point nearest position.
    /// </summary>
    public static float GetDistanceByPosition(Vector3 position, CurvySpline spline)
    {
        float distance = CurvySplineHelper.GetTFByPosition(position, spline);
        return spline.TFToDistance(distance);
    }

    /// <summary>
    /// Walks control points from position's segment in direction, crossing connected splines, to
    /// the first carrying a SafeSegment, setting distance to the signed arc distance to it. Up to
    /// maxSearchCount + 1 further points are tested; an unconnected end or exhausted count returns
    /// null with distance 0.
    /// </summary>
    public static SafeSegment GetSafeSegment(CurvySpline currentSpline, Vector3 position, out float distance, int direction, int maxSearchCount = 10)
    {
        if (direction == 0)
        {
            Debug.LogWarning(" Direction equals zero! Will auto change to 1");
            direction = 1;
        }
        //origin spline could be changed
        CurvySpline originSpline = currentSpline;

        int count = 0;
        Vector3 localPosition = currentSpline.transform.InverseTransformPoint(position);
        float distanceTf = currentSpline.GetNearestPointTF(localPosition);
        int curTFSegIndex = currentSpline.TFToSegment(distanceTf).ControlPointIndex;
        distance = currentSpline.TFToDistance(distanceTf);
        var curSeg = currentSpline[curTFSegIndex];
        SafeSegment safeSegment = curSeg.GetComponent<SafeSegment>();
        // The current segment counts only if its point is ahead for a forward search or at or
        // behind for a backward one.
        if (safeSegment != null)
        {
            if (curSeg.Distance > distance && direction > 0)
            {
                distance = curSeg.Distance - distance;
                return safeSegment;
            }
            else if (curSeg.Distance <= distance && direction < 0)
            {
                distance = curSeg.Distance - distance;
                return safeSegment;
            }
        }

        while (true)
        {
            count++;
            curTFSegIndex += direction;
            if (curTFSegIndex >= currentSpline.ControlPointCount || curTFSegIndex < 0)
            {
                CurvySplineSegment lastCP = direction > 0 ? currentSpline.LastVisibleControlPoint : currentSpline.FirstVisibleControlPoint;
                CurvyConnection conn = lastCP.Connection;
                if (conn == null)
                    break;
                CurvySplineSegment cp = conn.OtherControlPoints(lastCP)[0];
                CurvySpline nextSpline = cp.Spline;
                if (nextSpline == null)
                    break;
                // Leaving the origin stores the part already covered: forward from 30 in a 50-unit
                // origin gives 20, backward from 10 gives -10. Later crossings add or subtract
                // whole lengths, so a point 8 into the next spline gives 28, and one 25 into a
                // 40-unit previous spline gives -10 + (25 - 40) = -25.
                if (currentSpline == originSpline)
                    distance = direction < 0 ? -distance : originSpline.Length - distance;
                else
                    distance += direction < 0 ? -currentSpline.Length : currentSpline.Length;
                currentSpline = nextSpline;
                // A backward walk checks the previous spline from its last control point.
                curTFSegIndex = direction < 0 ? currentSpline.ControlPointCount - 1 : 0;
            }
            curSeg = currentSpline.ControlPoints[curTFSegIndex];
            safeSegment = curSeg.GetComponent<SafeSegment>();
            if (safeSegment != null)
            {
                if (currentSpline == originSpline)
                    distance = curSeg.Distance - distance;
                else
                    distance += direction < 0 ? curSeg.Distance - currentSpline.Length : curSeg.Distance;
                return safeSegment;
            }
            if (count > maxSearchCount)
                break;
        }
        safeSegment = null;
        distance = 0;
        return null;
    }

    /// <summary>
    /// Zero returns currentPosition as given, without projecting it onto the spline; the sign of
    /// distance selects the direction.
    /// </summary>
    public static Vector3 GetTargetPositionByDistance(CurvySpline currentSpline, Vector3 currentPosition, float distance,
        out CurvySpline targetSpline)
    {
        if (distance == 0)
        {
            targetSpline = currentSpline;
            return currentPosition;
        }
        else if (distance > 0)
        {
            return GetNextTargetPositionByDistance(currentSpline, currentPosition, distance, out targetSpline);
        }
        else
        {
            return GetPreviousTargetPositionByDistance(currentSpline, currentPosition, distance, out targetSpline);
        }
    }

    /// <summary>
    /// Follows GetNextSpline through at most five more splines; if distance is still not used up,
    /// targetSpline is null and Vector3.zero is returned.
    /// </summary>
    static Vector3 GetNextTargetPositionByDistance(CurvySpline currentSpline, Vector3 currentPosition, float distance,
            out CurvySpline targetSpline)
    {
        //prevent loop
        int count = 5;
        Vector3 localPosition = currentSpline.transform.InverseTransformPoint(currentPosition);
        float tf = currentSpline.GetNearestPointTF(localPosition);
        float distanceTf = currentSpline.TFToDistance(tf);

        float targetDistance = distanceTf + distance;
        // A target exactly at the end takes the other branch and lands at offset 0 on the next
        // spline.
        if (targetDistance < currentSpline.Length)
        {
            targetSpline = currentSpline;
            var result = currentSpline.InterpolateByDistance(targetDistance);
            // InterpolateByDistance gives a local point, so it is converted back to world space.
            return currentSpline.transform.TransformPoint(result);
        }
        else
        {
            //reset topDistance 
            CurvySpline nextSpline = currentSpline;
            // topDistance counts from the position to the end of each spline reached; the target
            // lies on the first spline whose end passes distance.
            float topDistance = currentSpline.Length - distanceTf;
            targetDistance = distance;
            while (count > 0)
            {
                count--;
                targetSpline = GetNextSpline(nextSpline);
                topDistance += targetSpline.Length;
                if (topDistance > targetDistance)
                {
                    // Example: 5 left on the current spline, distance 12, next length 20:
                    // topDistance 25, target 12, so 20 - 13 = offset 7 on the next spline.
                    float realDistance = targetSpline.Length - (topDistance - targetDistance);

                    var result = targetSpline.InterpolateByDistance(realDistance);
                    return targetSpline.transform.TransformPoint(result);
                }
                nextSpline = targetSpline;
            }

            targetSpline = null;
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Steps at most one spline back. Example: position 5 into its spline, distance -8:
    /// targetDistance -3, placed at Length - 3 on the previous spline; a targetDistance of exactly
    /// 0 lands at the previous spline's end.
    /// </summary>
    static Vector3 GetPreviousTargetPositionByDistance(CurvySpline currentSpline, Vector3 currentPosition, float distance,
            out CurvySpline targetSpline)
    {
        Vector3 localPosition = currentSpline.transform.InverseTransformPoint(currentPosition);
        float tf = currentSpline.GetNearestPointTF(localPosition);
        float distanceTf = currentSpline.TFToDistance(tf);

        float targetDistance = distanceTf + distance;
        if (targetDistance > 0)
        {
            targetSpline = currentSpline;
            var result = currentSpline.InterpolateByDistance(targetDistance);
            return currentSpline.transform.TransformPoint(result);
        }
        else
        {
            targetSpline = CurvySplineHelper.GetPreviousSpline(currentSpline);
            float tarDistance = targetSpline.Length + targetDistance;
            var result = targetSpline.InterpolateByDistance(tarDistance);
            return targetSpline.transform.TransformPoint(result);
        }
    }

    //it is assumed this is a spline with connection 
    public static CurvySpline GetPreviousSpline(CurvySpline currentSpline)
    {
        // Returns null when the first visible point has no connection or the connection holds no
        // other point.
        CurvySplineSegment cp = currentSpline.FirstVisibleControlPoint;
        CurvyConnection conn = cp.Connection;
        if (conn == null)
        {
            return null;
        }
        var cps = conn.OtherControlPoints(cp);
        if (cps.Count == 0)
        {
            return null;
        }
        CurvySplineSegment targetCP = cps[0];
        return targetCP.Spline;
    }

    public static CurvySpline GetNextSpline(CurvySpline currentSpline)
    {
        // Same as GetPreviousSpline but from the last visible point; the spline returned is
        // whichever the connection lists first.
        CurvySplineSegment cp = currentSpline.LastVisibleControlPoint;
        CurvyConnection conn = cp.Connection;
        if (conn == null)
        {
                return null;
        }
        var cps = conn.OtherControlPoints(cp);
        if (cps.Count == 0)
        {
            return null;
        }
        CurvySplineSegment targetCP = cps[0];
        return targetCP.Spline;
    }

    public static Lane SearchLastLane(Chunk chunk)
    {
        // The last extraLanes entry wins; centerLane is used only when the array is empty.
        Lane chunkLane = chunk.centerLane;
        if (chunk.extraLanes.Length > 0)
        {
            chunkLane = chunk.extraLanes[chunk.extraLanes.Length - 1];
        }
        return chunkLane;
    }


    public static CurvySpline GetCenterSpline(Lane lane)
    {
        // If leftSpline is missing, rightSpline is returned even when it is missing too.
        if (lane.leftSpline == null)
            return lane.rightSpline;
        else if (lane.rightSpline == null)
            return lane.leftSpline;
        else
            return lane.GetComponent<CurvySpline>();
    }

    //calculate distance between two game object , they are all on lane
    public static float DistanceBetweenTarget(LaneLocomotion enemy, LaneLocomotion player)
    {
        // Gives signed arc distance only when the enemy shares the player's spline or is on the
        // next one; otherwise it is the unsigned straight-line distance with y dropped. Example:
        // player 40 into a 50-unit spline, enemy 6 into the next: 10 + 6 = 16.
        float distance = 0;
        float curDistance = player.CurrentSpline.TFToDistance(player.CurrentTF);
        float othDistance = enemy.CurrentSpline.TFToDistance(enemy.CurrentTF);
        if (enemy.CurrentSpline == CurvySplineHelper.GetNextSpline(player.CurrentSpline))
        {
            distance = player.CurrentSpline.Length - curDistance;
            distance += othDistance;
        }
        else if (enemy.CurrentSpline == player.CurrentSpline)
        {
            distance = othDistance - curDistance;
        }
        else
        {
            Vector3 enemyPosition = enemy.WorldPosition;
            Vector3 playerPosition = player.WorldPosition;
            enemyPosition.y = 0;
            playerPosition.y = 0;
            distance = (enemyPosition - playerPosition).magnitude;
        }
        return distance;
    }

    public static void ConnectChunk(Chunk first, Chunk next, ConnectChunkIndex index)
    {
        // Joins the selected spline of first's last lane to the matching spline of next's center
        // lane.
        Lane chunkLane = first.centerLane;
        if (first.extraLanes.Length > 0)
        {
            chunkLane = first.extraLanes[first.extraLanes.Length - 1];
        }
        ConnectLane(chunkLane, next.centerLane, index);
    }

    public static void DisconnectChunk(Chunk current)
    {
        Lane chunkLane = current.centerLane;
        if (current.extraLanes.Length > 0)
        {
            chunkLane = current.extraLanes[current.extraLanes.Length - 1];
        }
        // Disconnects the start points of the center lane's splines and the end points of the last
        // lane's splines; with no extra lanes both are the center lane.
        DisconnectLane(current.centerLane, chunkLane);
    }

    public static void ConnectLane(Lane first, Lane next, ConnectChunkIndex index)
    {
        // Only the selected pair is joined; a missing spline on either side makes ConnectSpline do
        // nothing.
        switch (index)
        {
            case ConnectChunkIndex.Left:
                ConnectSpline(first.leftSpline, next.leftSpline);
                break;
            case ConnectChunkIndex.Center:
                ConnectSpline(first.GetComponent<CurvySpline>(), next.GetComponent<CurvySpline>());
                break;
            case ConnectChunkIndex.Right:
                ConnectSpline(first.rightSpline, next.rightSpline);
                break;
            default:
                break;
        }
    }

    public static void ConnectControlPointsPeer(CurvySplineSegment firstNode, CurvySplineSegment nextNode)
    {
        // firstNode joins the connection already on nextNode, so nextNode must be connected first.
        if (!nextNode.Connection)
        {
            Debug.LogError("The CP after bumper not connect yet");
            return;
        }

        nextNode.Connection.AddControlPoints(firstNode);
        //让当前点的自动朝向以下一个连接点的方向计算
        firstNode.SetFollowUp(null, ConnectionHeadingEnum.Auto);
    }

    public static CurvySplineSegment GetConnectedCP(CurvyConnection connection, CurvySplineSegment source, int direction)
    {
        if (connection == null || source == null)
        {
            Debug.LogError("Invalid Arguments GetConnectedCP()");
            return null;
        }
        List<CurvySplineSegment> cps = connection.OtherControlPoints(source);
        if (cps.Count == 0)
        {
            Debug.LogError("Connection Error");
            return null;
        }

        // A sole other point is returned unchecked; otherwise direction 1 takes the first that
        // starts its spline, -1 the first that ends it, and anything else logs and returns null.
        if (cps.Count == 1)
            return cps[0];

        foreach (var cp in cps)
        {
            if (direction == 1 && cp == cp.Spline.FirstVisibleControlPoint)
            {
                return cp;
            }
            else if (direction == -1 && cp == cp.Spline.LastVisibleControlPoint)
            {
                return cp;
            }
        }

        Debug.LogError("Get Next Spline by connection failed");
        return null;
    }

    static void ConnectSpline(CurvySpline first, CurvySpline next)
    {
        if (first == null || next == null)
            return;
        CurvySplineSegment last = first.LastVisibleControlPoint;
        CurvySplineSegment first2 = next.FirstVisibleControlPoint;
        //让当前点的自动朝向以下一个连接点的方向计算
        last.ConnectTo(first2, true, true, ConnectionHeadingEnum.Auto);

        // For non-Bezier splines each joined point's follow-up is then cleared to Auto heading.
        if (last.Spline.Interpolation != CurvyInterpolation.Bezier)
            last.SetFollowUp(null, ConnectionHeadingEnum.Auto);
        if (first2.Spline.Interpolation != CurvyInterpolation.Bezier)
            first2.SetFollowUp(null, ConnectionHeadingEnum.Auto);
    }

    static void DisconnectLane(Lane first, Lane last)
    {
        // A pair with a missing spline is skipped by DisconnectSpline.
        DisconnectSpline(first.GetComponent<CurvySpline>(), last.GetComponent<CurvySpline>());
        DisconnectSpline(first.leftSpline, last.leftSpline);
        DisconnectSpline(first.rightSpline, last.rightSpline);
    }


    static void DisconnectSpline(CurvySpline firstSpline, CurvySpline lastSpline)
    {
        if (firstSpline == null || lastSpline == null)
            return;

        // Breaks the end of lastSpline and the start of firstSpline, the points ConnectSpline uses
        // as joins.
        lastSpline.LastVisibleControlPoint.Disconnect();
        firstSpline.FirstVisibleControlPoint.Disconnect();

    }



}
