using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Turns curves into point lists and point lists into tube meshes.
/// </summary>
public static class WireMeshBuilder
{
    /// <summary>
    /// Cubic Bézier in Bernstein form: t = 0 gives aP0, t = 1 gives aP3, and t = 0.5 gives (aP0 +
    /// 3aP1 + 3aP2 + aP3)/8.
    /// </summary>
    private static Vector3 CalculateBezierPoint(float t, Vector3 aP0, Vector3 aP1, Vector3 aP2, Vector3 aP3)
    {
        float u = 1.0f - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * aP0;    //first term
        p += 3 * uu * t * aP1;    //second term
        p += 3 * u * tt * aP2;   //third term
        p += ttt * aP3;           //fourth term

        return p;
    }

    /// <summary>
    /// Walks one cubic in aMinSegmentCount even t steps. It inserts points wherever a step exceeds
    /// aMaxSegmentLength or turns more than aMaxAngleBetweenSegments degrees from the last segment.
    /// Tangents are offsets added to the endpoints, so their length shapes the curve; aEndTangent
    /// points along travel into aEnd.
    /// </summary>
    public static Vector3[] GeneratePoints(Vector3 aStart, Vector3 aStartTangent, Vector3 aEnd, Vector3 aEndTangent,
            float aMaxSegmentLength = 1, float aMaxAngleBetweenSegments = 10, int aMinSegmentCount = 10)
    {
        if (aMaxSegmentLength <= 0)
        {
            throw new System.ArgumentException("aMaxSegmentLength");
        }
        if (aMaxAngleBetweenSegments <= 0)
        {
            throw new System.ArgumentException("aMaxAngleBetweenSegments");
        }
        //prevents curve from taking corners when too short to reach aMaxAngleBetweenSegments:
        //instead, increases segment count
        if (aMinSegmentCount < 1)
        {
            throw new System.ArgumentException("aMinSegmentCount");
        }

        var points = new List<Vector3>();

        //linked list data
        Vector3 prevPoint = aStart;
        float prevT = 0;

        points.Add(aStart);
        for (int i = 1; i <= aMinSegmentCount; i++)
        {
            // The last step gives t exactly 1, so the last target is aEnd itself.
            float t = (float)(i) / ((float)aMinSegmentCount);

            Vector3 p1 = CalculateBezierPoint(t, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);

            float distToNext = Vector3.Distance(prevPoint, p1);

            bool used = true;
            do
            {
                float closerT = t;
                Vector3 closerP1 = p1;

                //if the distance is too long, moves point down/up
                //line to fit length requirements, with the assumption that the curve will not be long
                //and opt to be too short over too long
                if (distToNext >= aMaxSegmentLength)
                {
                    // Assumes distance grows roughly linearly with t: prevT 0.2, t 0.4, 3 units
                    // away with a max of 1 gives closerT ≈ 0.267.
                    closerT = prevT + (closerT - prevT) * aMaxSegmentLength / distToNext;
                    closerP1 = CalculateBezierPoint(closerT, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);
                    used = true;
                }

                //when angle too steep at new point closerP1, curve inflection found
                //create point at maximum steepness for this segment, then restart segment
                int numRestarts = 100;
                // Capped at 100 passes so a curve that keeps turning cannot loop forever.
                do
                {
                    Vector3 curDir = closerP1 - prevPoint;
                    Vector3 ctrlDir;
                    // The first segment is measured against the start tangent, so the wire leaves
                    // aStart within the angle limit.
                    if (points.Count <= 1) //only the start point so far
                    {
                        ctrlDir = aStartTangent;
                    }
                    else
                    {
                        ctrlDir = points[points.Count - 1] - points[points.Count - 2];
                    }

                    float angle = Vector3.Angle(ctrlDir, curDir);
                    if (angle > aMaxAngleBetweenSegments)
                    {
                        // Advances prevT only as far as the angle allows: a 30° turn with a 10°
                        // limit moves a third of the way to closerT.
                        prevT = prevT + (closerT - prevT) * aMaxAngleBetweenSegments / angle;
                        prevPoint = CalculateBezierPoint(prevT, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);

                        points.Add(prevPoint);
                        used = false; //restart from previous point
                    }
                    else
                    {
                        if (used) //accepting the angle from this point
                        {
                            prevT = closerT;
                            prevPoint = closerP1;

                            points.Add(prevPoint);
                        }
                        //if !used, we already added point because of ^ turn
                        break; //got to an acceptable angle, break from angle inflection loop
                    }
                    --numRestarts;
                } while (numRestarts > 0);

                //still too far from the target point? go to the loop start and make a closer point
                distToNext = Vector3.Distance(prevPoint, p1);
            } while (distToNext >= aMaxSegmentLength);
        }

        //magic number to try and determine if previous point placed was accurately at end or not
        const float FloatTolerance = 0.001f;

        // A last point within 0.001 × aMaxSegmentLength of aEnd is replaced rather than followed,
        // so no near-zero final segment remains. With a max of 1 the threshold is 0.001.
        if (points.Count > 1 &&
            Vector3.Distance(points[points.Count - 1], aEnd) < FloatTolerance * aMaxSegmentLength)
        {
            //use "too close to path end point addition" to instead extend previous point out
            points[points.Count - 1] = aEnd;
        }
        else
        {
            points.Add(aEnd);
        }

        return points.ToArray();
    }

    /// <summary>
    /// The same walk over a chain of cubics. Span k runs aPoints[k], aCtrlPts1[k], aCtrlPts2[k],
    /// aPoints[k+1], so both control lists hold absolute positions and are one shorter than
    /// aPoints.
    /// </summary>
    public static Vector3[] GeneratePoints(
        IList<Vector3> aPoints, IList<Vector3> aCtrlPts1, IList<Vector3> aCtrlPts2,
            float aMaxSegmentLength = 1, float aMaxAngleBetweenSegments = 10, int aMinSegmentCount = 5)
    {
        if (aPoints == null)
        {
            throw new System.ArgumentNullException();
        }
        if (aCtrlPts1 == null)
        {
            throw new System.ArgumentNullException();
        }
        if (aCtrlPts2 == null)
        {
            throw new System.ArgumentNullException();
        }
        if (aPoints.Count != aCtrlPts1.Count + 1)
        {
            throw new System.ArgumentException();
        }
        if (aPoints.Count != aCtrlPts2.Count + 1)
        {
            throw new System.ArgumentException();
        }
        if (aPoints.Count < 2)
        {
            throw new System.ArgumentException();
        }
        if (aMaxSegmentLength <= 0)
        {
            throw new System.ArgumentException();
        }
        if (aMaxAngleBetweenSegments <= 0)
        {
            throw new System.ArgumentException();
        }
        //prevents curve from taking corners when too short to reach aMaxAngleBetweenSegments:
        //instead, increases segment count
        if (aMinSegmentCount < 1)
        {
            throw new System.ArgumentException();
        }

        var points = new List<Vector3>();

        Func<float, Vector3> MultiCurvePoint = delegate (float t)
        {
            //suppose t is in [0, aPoints.Count - 1], and is thought of as some point in array aPoints
            //needs to be clamped before getting at array indexes aCtrlPts1 and aCtrlPts2

            int index = Mathf.FloorToInt(t);
            // The integer part of t picks the span and the fraction is its local t: t = 2.25
            // evaluates span 2 at 0.25. t = aPoints.Count - 1 returns the last point.
            if (index < 0)
            {
                return aPoints[0]; //too small t point means take first point
            }
            else if (index >= aPoints.Count - 1)
            {
                return aPoints.Last(); //too big t point means take last point
            }

            //else take relevant bezier curve for correct segment and t in [0, 1]

            Vector3 p0 = aPoints[index];
            Vector3 p1 = aCtrlPts1[index];
            Vector3 p2 = aCtrlPts2[index];
            Vector3 p3 = aPoints[index + 1];

            return CalculateBezierPoint(t - index, p0, p1, p2, p3);
        };

        //linked list data
        Vector3 prevPoint = aPoints[0];
        float prevT = 0;

        points.Add(aPoints[0]);

        for (int j = 0; j < aPoints.Count - 1; j++)
        {
            for (int i = 1; i <= aMinSegmentCount; i++)
            {
                // Every span gets at least aMinSegmentCount targets. prevT carries across spans,
                // so a shortened step may land in a neighbouring span.
                float t = j + (float)(i) / ((float)aMinSegmentCount);

                Vector3 p1 = MultiCurvePoint(t);

                float distToNext = Vector3.Distance(prevPoint, p1);
                bool used = true;
                do
                {
                    float closerT = t;
                    Vector3 closerP1 = p1;

                    //if the distance is too long, moves point down/up
                    //line to fit length requirements, with the assumption that the curve will not be long
                    //and opt to be too short over too long
                    if (distToNext >= aMaxSegmentLength)
                    {
                        closerT = prevT + (closerT - prevT) * aMaxSegmentLength / distToNext;
                        closerP1 = MultiCurvePoint(closerT);
                        used = true;
                    }

                    //when angle too steep at new point closerP1, curve inflection found
                    //create point at maximum steepness for this segment, then restart segment
                    int numRestarts = 100;
                    do
                    {
                        Vector3 curDir = closerP1 - prevPoint;
                        Vector3 ctrlDir;
                        if (points.Count <= 1) //only the start point so far
                        {
                            // The first segment is checked against the direction toward the first
                            // control point.
                            ctrlDir = aCtrlPts1[0] - aPoints[0];
                        }
                        else
                        {
                            ctrlDir = points[points.Count - 1] - points[points.Count - 2];
                        }

                        float angle = Vector3.Angle(ctrlDir, curDir);
                        if (angle > aMaxAngleBetweenSegments)
                        {
                            prevT = prevT + (closerT - prevT) * aMaxAngleBetweenSegments / angle;
                            prevPoint = MultiCurvePoint(prevT);

                            points.Add(prevPoint);
                            used = false; //restart from previous point
                        }
                        else
                        {
                            if (used) //accepting the angle from this point
                            {
                                prevT = closerT;
                                prevPoint = closerP1;

                                points.Add(prevPoint);
                            }
                            //if !used, we already added point because of ^ turn
                            break; //got to an acceptable angle, break from angle inflection loop
                        }
                        --numRestarts;
                    } while (numRestarts > 0);

                    //still too far from the target point? go to the loop start and make a closer point
                    distToNext = Vector3.Distance(prevPoint, p1);
                } while (distToNext >= aMaxSegmentLength);
            }
        }

        //put the end point in place of an extra point very close to it
        Vector3 aEnd = aPoints.Last();

        const float FloatTolerance = 0.001f;

        if (points.Count > 1 &&
            Vector3.Distance(points[points.Count - 1], aEnd) < FloatTolerance * aMaxSegmentLength)
        {
            //use "too close to path end point addition" to instead extend previous point out
            points[points.Count - 1] = aEnd;
        }
        else
        {
            points.Add(aEnd);
        }

        return points.ToArray();
    }

    public static Vector3[] GeneratePoints(
        IList<Vector3> aKnots,
            float aMaxSegmentLength = 1, float aMaxAngleBetweenSegments = 10, int aMinSegmentCount = 5)
    {
        Vector3[] ctrlPts1;
        Vector3[] ctrlPts2;
        // Control points come from the knots alone and are handed to the overload above.
        BezierSpline.GetCurveControlPoints(aKnots, out ctrlPts1, out ctrlPts2);
        return GeneratePoints(aKnots, ctrlPts1, ctrlPts2,
            aMaxSegmentLength, aMaxAngleBetweenSegments, aMinSegmentCount);
    }

    //returns array of points that are all spaced about the segmentsLength away from each other
    private static Vector3[] GetPathPoints(IList<Vector3> aKnots, float aSegmentsLength, int numSampleSegments = 20)
    {
        // For each span, sums chords over numSampleSegments samples, rounds to a whole count of
        // pieces and emits the interior split points. Knots are not included, and a span that
        // rounds to one piece or none adds nothing. Length 10.4 with aSegmentsLength 2 gives 5
        // pieces of 2.08 and four points.
        Vector3[] ctrlPts1;
        Vector3[] ctrlPts2;
        BezierSpline.GetCurveControlPoints(aKnots, out ctrlPts1, out ctrlPts2);

        List<Vector3> pathPoints = new List<Vector3>();

        List<Vector3> tempSamplePoints = new List<Vector3>();
        List<float> tempSamplePointsDists = new List<float>();

        for (int i = 0; i < aKnots.Count - 1; i++)
        {
            Vector3 p0 = aKnots[i];
            Vector3 p1 = ctrlPts1[i];
            Vector3 p2 = ctrlPts2[i];
            Vector3 p3 = aKnots[i + 1];

            //sample points along that segment
            for (int j = 0; j <= numSampleSegments; j++)
            {
                float t = (float)j / (float)numSampleSegments;
                tempSamplePoints.Add(CalculateBezierPoint(t, p0, p1, p2, p3));
            }

            //get the length of that segment
            float totalSegmentLength = 0;
            for (int j = 0; j < numSampleSegments; j++)
            {
                float dist = Vector3.Distance(tempSamplePoints[j], tempSamplePoints[j + 1]);
                totalSegmentLength += dist;
                tempSamplePointsDists.Add(dist);
            }

            float segmentsWithEarly = Mathf.RoundToInt(totalSegmentLength / aSegmentsLength);
            float adjustedSegmentLength = totalSegmentLength / segmentsWithEarly;

            float curEscapedDist = 0.0f;
            int curSampleSegment = 0;
            while (segmentsWithEarly > 1)
            {
                float segmentLeftToEscape = tempSamplePointsDists[curSampleSegment];
                // Starts negative by the distance carried from the previous sample, so progress is
                // measured from this sample's start. Carry 0.3, sample 1 and piece 0.8 place the
                // point halfway through and carry 0.5.
                float tOfPrevSegmentProgressMade = -curEscapedDist;

                //while the distance we need to cross is effectively greater than the current sample segment
                curEscapedDist += segmentLeftToEscape;
                while (curEscapedDist >= adjustedSegmentLength && segmentsWithEarly > 1)
                {
                    --segmentsWithEarly;

                    curEscapedDist -= adjustedSegmentLength;
                    tOfPrevSegmentProgressMade += adjustedSegmentLength;
                    // t is linear inside a sample: sample index plus the fraction reached, over
                    // numSampleSegments.
                    float t = ((float)curSampleSegment + tOfPrevSegmentProgressMade / segmentLeftToEscape) / numSampleSegments;
                    pathPoints.Add(CalculateBezierPoint(t, p0, p1, p2, p3));
                }
                curSampleSegment++;
            }
            tempSamplePoints.Clear();
            tempSamplePointsDists.Clear();
        }
        return pathPoints.ToArray();
    }

    /// <summary>
    /// Sweeps a circle of aDiameter along the points. Each ring has aNumCircleDivisions vertices
    /// plus a repeat of the first, so U runs 0 to 1 without a seam. Caps are built unless noCaps,
    /// with their own vertices so they keep flat normals.
    /// </summary>
    public static Mesh GenerateMesh(IList<Vector3> aSegmentPts, float aDiameter = 1, int aNumCircleDivisions = 10, bool noCaps = false)
    {
        if (aSegmentPts == null || aSegmentPts.Count < 2 || aDiameter <= 0 || aNumCircleDivisions <= 0)
        {
            throw new System.ArgumentException();
        }

        MeshBuilder builder = new MeshBuilder(/*vertices*/(aNumCircleDivisions + 1) * (aSegmentPts.Count + (noCaps ? 2 : 0)) + (noCaps ? 2 : 0),
                                              3 * /*tris*/(2 * aNumCircleDivisions * (aSegmentPts.Count - 1) + (noCaps ? 2 * aNumCircleDivisions : 0)),
                                              /*normals*/false, /*uvs*/false);

        int centerPointer = 0;
        Quaternion curRotation = Quaternion.identity;
        float curCoil = 0;

        for (int i = 0; i < aSegmentPts.Count; i++)
        {
            // Ring direction runs from the previous point to the next. At the ends the missing
            // neighbour is mirrored, which reduces to the end segment's direction: 2(p1 − p0) at
            // the start.
            Vector3 prev = (i > 0) ? (aSegmentPts[i - 1]) : (2 * aSegmentPts[0] - aSegmentPts[1]); //mirrored around start
            Vector3 center = aSegmentPts[i];
            Vector3 next = (i < aSegmentPts.Count - 1) ? (aSegmentPts[i + 1]) : (2 * center - prev); //mirrored around end
            Vector3 dirCur = Vector3.Normalize(next - prev);

            // Each ring's rotation comes from its own direction alone. It is kept outside the loop
            // so the end cap reuses the last ring's rotation.
            curRotation = Quaternion.FromToRotation(Vector3.forward, dirCur);

            if (!noCaps && i == 0)
            {
                Vector3 capNormal = Vector3.Normalize(aSegmentPts[0] - aSegmentPts[1]);

                // Start cap layout: centre at 0, then the ring, then the first rim point repeated,
                // fanned as (0, j+2, j+1).
                Vector3 centerPoint = aSegmentPts[0];
                builder.AddVert(centerPoint, capNormal, Vector3.zero, Color.white);
                ++centerPointer;
                for (int j = 0; j < aNumCircleDivisions; j++)
                {
                    float angle = (float)j / (float)aNumCircleDivisions * Mathf.PI * 2.0f;
                    Vector3 offset = curRotation * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
                    builder.AddVert(centerPoint + 0.5f * aDiameter * offset, capNormal, Vector3.zero, Color.white);
                    ++centerPointer;
                }
                Vector3 firstAngleOffset = curRotation * new Vector3(1, 0);
                builder.AddVert(centerPoint + 0.5f * aDiameter * firstAngleOffset, capNormal, Vector3.zero, Color.white);
                ++centerPointer;

                for (int j = 0; j < aNumCircleDivisions; j++)
                {
                    builder.AddTriangle(0, 1 + j + 1, 1 + j);
                }
            }

            for (int j = 0; j < aNumCircleDivisions; j++)
            {
                float bodyCoil = (float)j / (float)aNumCircleDivisions;

                float angle = (float)j / (float)aNumCircleDivisions * Mathf.PI * 2.0f;
                Vector3 offset = curRotation * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
                // Body normals are the radial offsets. V is the distance along the wire so far.
                builder.AddVert(center + 0.5f * aDiameter * offset, offset, new Vector2(bodyCoil, curCoil), Color.white);
                ++centerPointer;
            }
            Vector3 firstBodyOffset = curRotation * new Vector3(1, 0);
            builder.AddVert(center + 0.5f * aDiameter * firstBodyOffset, firstBodyOffset, new Vector2(1, curCoil), Color.white);
            ++centerPointer;

            if (i > 0) //leave the first set there, and then we can cover one segment at a time
            {
                // Rings are aNumCircleDivisions + 1 apart, and centerPointer counts cap vertices
                // too, so this lands on the previous ring's first vertex.
                int prevStart = centerPointer - 2 * (aNumCircleDivisions + 1);

                for (int j = 0; j < aNumCircleDivisions; j++)
                {
                    int aPt = prevStart + j;
                    int bPt = prevStart + j + 1;
                    // c and d are vertices j+1 and j on the current ring.
                    int cPt = prevStart + aNumCircleDivisions + j + 2; //offset one extra than previous 2 since have start pt
                    int dPt = prevStart + aNumCircleDivisions + 1 + j;

                    builder.AddTriangle(aPt, bPt, cPt);
                    builder.AddTriangle(aPt, cPt, dPt);
                }
            }

            if (i < aSegmentPts.Count - 1)
            {
                curCoil += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
            }
        }

        if (!noCaps)
        {
            Vector3 finalNormal = Vector3.Normalize(aSegmentPts[aSegmentPts.Count - 1] - aSegmentPts[aSegmentPts.Count - 2]);
            Vector3 finalPoint = aSegmentPts[aSegmentPts.Count - 1];
            for (int j = 0; j < aNumCircleDivisions; j++)
            {
                float angle = (float)j / (float)aNumCircleDivisions * Mathf.PI * 2.0f;
                Vector3 offset = curRotation * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
                builder.AddVert(finalPoint + 0.5f * aDiameter * offset, finalNormal, Vector3.zero, Color.white);
                ++centerPointer;
            }
            Vector3 finalAngleOffset = curRotation * new Vector3(1, 0);
            builder.AddVert(finalPoint + 0.5f * aDiameter * finalAngleOffset, finalNormal, Vector3.zero, Color.white);
            ++centerPointer;
            builder.AddVert(finalPoint, finalNormal, Vector3.zero, Color.white);
            ++centerPointer;

            // The cap ring starts divisions + 2 before the end, since its repeated rim point and
            // the centre follow it. The fan winds opposite to the start cap.
            int finalCenter = centerPointer - 2 - aNumCircleDivisions; //2 since one prev before final center
            for (int j = 0; j < aNumCircleDivisions; j++)
            {
                builder.AddTriangle(centerPointer - 1, finalCenter + j, finalCenter + j + 1);
            }
        }
        return builder.Flush(MeshTopology.Triangles, 1, 1, 1);
    }
}
