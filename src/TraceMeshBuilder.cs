/*
 * Builds flat ribbon meshes along a polyline by offsetting each point sideways in the plane
 * perpendicular to aUp. Each generator checks its input, adds a fixed number of vertices per point
 * in order, then adds triangles that join each point's vertices to the next point's by index
 * before calling MeshBuilder.Flush. Interior points use a mitered direction so the ribbon keeps
 * its width through corners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public static class TraceMeshBuilder
{
    /// <summary>
    /// Adds four vertices per point: a +outward edge, a +outward inner, a -outward inner and a
    /// -outward edge. U runs from 0 to 1 across the ribbon and V holds the distance travelled so
    /// far.
    /// </summary>
    public static Mesh GenerateMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1, float thicknessPct = 1.0f)
    {
        if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
        {
            throw new System.ArgumentException();
        }
        // aUp is a by-value copy, so normalizing it changes nothing outside this call; the
        // projections below need it to be unit length.
        aUp.Normalize();

        // Capacities match the loops: four vertices per point and 18 indices per segment, so 3
        // points give 12 vertices and 36 indices.
        MeshBuilder builder = new MeshBuilder((2 + 2) * aSegmentPts.Count /*vertices*/,
                                              (3 + 3) * 3 * (aSegmentPts.Count - 1) /*tris*/,
                                              false /*normals*/,
                                              false /*uvs*/);

        float traceLength = 0;
        for (int i = 0; i < aSegmentPts.Count; i++)
        {
            Vector3 point = aSegmentPts[i];
            Vector3 movementDir;
            float miterScale = 1;
            if (i == 0)
            {
                // End points take the raw direction of their one segment without flattening it
                // against aUp, so outward gets shorter than one as that segment tilts toward aUp.
                movementDir = Vector3.Normalize(aSegmentPts[i + 1] - point);
            }
            else if (i == aSegmentPts.Count - 1)
            {
                movementDir = Vector3.Normalize(point - aSegmentPts[i - 1]);
            }
            else
            {
                // Both neighbour directions are flattened into the plane perpendicular to aUp, so
                // the miter works within that plane.
                Vector3 before = aSegmentPts[i - 1] - aSegmentPts[i];
                before -= Vector3.Dot(before, aUp) * aUp;
                before.Normalize();
                Vector3 after = aSegmentPts[i + 1] - aSegmentPts[i];
                after -= Vector3.Dot(after, aUp) * aUp;
                after.Normalize();

                // Averages the incoming travel direction (-before) and the outgoing one (after);
                // on a straight run before = -d and after = d, which gives d.
                movementDir = 0.5f * (after - before);
                movementDir = Vector3.Normalize(movementDir);

                // Half the turn angle sets the miter. A straight run gives 90° and a scale of 1,
                // and a right-angle corner gives 45° and 1/sin45° ≈ 1.414, which keeps the edges
                // half a width from each segment.
                float angle = 0.5f * Vector3.Angle(before, after);
                miterScale = 1.0f / Mathf.Sin(Mathf.Deg2Rad * angle);
            }

            Vector3 outward = Vector3.Cross(movementDir, aUp);
            float outerOffset = 1.0f / 1000.0f; //offset outer a bit to prevent z-fighting
            // The edge offset expressed in U units: a width of 2 gives 0.0005.
            float outerUvOffset = outerOffset / aWidth;

            // Edge normals blend from aUp toward their side by thicknessPct, so 0 leaves them
            // pointing up and 1 points them fully sideways.
            builder.AddVert((point) + (0.5f * aWidth + outerOffset) * miterScale * outward, Vector3.Slerp(aUp, outward, thicknessPct), new Vector2(0, traceLength), Color.white);
            builder.AddVert((point) + 0.5f * aWidth * miterScale * outward, aUp, new Vector2(outerUvOffset, traceLength), Color.white);
            builder.AddVert((point) - 0.5f * aWidth * miterScale * outward, aUp, new Vector2(1 - outerUvOffset, traceLength), Color.white);
            builder.AddVert((point) - (0.5f * aWidth + outerOffset) * miterScale * outward, Vector3.Slerp(aUp, -outward, thicknessPct), new Vector2(1, traceLength), Color.white);

            if (i < aSegmentPts.Count - 1)
            {
                // V accumulates straight-line distance: points (0,0,0), (3,0,0) and (3,4,0) get V
                // values of 0, 3 and 7.
                traceLength += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
            }
        }

        // Vertex k of point i sits at index 4i+k. Each triangle pair fills one quad between slots
        // k and k+1 on consecutive points, so changing the vertices per point means changing this
        // stride.
        int jIndex = 0;
        for (int i = 1; i < aSegmentPts.Count; i++)
        {
            builder.AddTriangle(jIndex + 1, jIndex, jIndex + 4);
            builder.AddTriangle(jIndex + 1, jIndex + 4, jIndex + 5);

            builder.AddTriangle(jIndex + 2, jIndex + 1, jIndex + 5);
            builder.AddTriangle(jIndex + 2, jIndex + 5, jIndex + 6);

            builder.AddTriangle(jIndex + 3, jIndex + 2, jIndex + 6);
            builder.AddTriangle(jIndex + 3, jIndex + 6, jIndex + 7);

            jIndex += 4;
        }

        return builder.Flush(MeshTopology.Triangles, 1, 1, 1);
    }

    /// <summary>
    /// Uses the same four-slot layout, but the slots sit one and two offset steps beyond each side.
    /// Only the outer slivers get triangles, all UVs are zero, and the side normals tilt toward the
    /// ribbon's center.
    /// </summary>
    public static Mesh GenerateBoardMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1, float thicknessPct = 1.0f)
    {
        if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
        {
            throw new System.ArgumentException();
        }
        aUp.Normalize();

        MeshBuilder builder = new MeshBuilder((4 + 0) * aSegmentPts.Count /*vertices*/,
                                              (2 + 2) * 3 * (aSegmentPts.Count - 1) /*tris*/,
                                              false /*normals*/,
                                              false /*uvs*/);

        for (int i = 0; i < aSegmentPts.Count; i++)
        {
            Vector3 point = aSegmentPts[i];
            Vector3 movementDir;
            float miterScale = 1;
            if (i == 0)
            {
                movementDir = Vector3.Normalize(aSegmentPts[i + 1] - point);
            }
            else if (i == aSegmentPts.Count - 1)
            {
                movementDir = Vector3.Normalize(point - aSegmentPts[i - 1]);
            }
            else
            {
                Vector3 before = aSegmentPts[i - 1] - aSegmentPts[i];
                before -= Vector3.Dot(before, aUp) * aUp;
                before.Normalize();
                Vector3 after = aSegmentPts[i + 1] - aSegmentPts[i];
                after -= Vector3.Dot(after, aUp) * aUp;
                after.Normalize();

                movementDir = 0.5f * (after - before);
                movementDir = Vector3.Normalize(movementDir);

                float angle = 0.5f * Vector3.Angle(before, after);
                miterScale = 1.0f / Mathf.Sin(Mathf.Deg2Rad * angle);
            }

            Vector3 outward = Vector3.Cross(movementDir, aUp);
            float outerWidthOffset = 1.0f / 1000.0f; //offset outer a bit to prevent z-fighting


            builder.AddVert((point) + (0.5f * aWidth + outerWidthOffset * 2) * miterScale * outward, aUp, Vector2.zero, Color.white);
            builder.AddVert((point) + (0.5f * aWidth + outerWidthOffset * 1) * miterScale * outward, Vector3.Slerp(aUp, -outward, thicknessPct), Vector2.zero, Color.white);
            builder.AddVert((point) - (0.5f * aWidth + outerWidthOffset * 1) * miterScale * outward, Vector3.Slerp(aUp, outward, thicknessPct), Vector2.zero, Color.white);
            builder.AddVert((point) - (0.5f * aWidth + outerWidthOffset * 2) * miterScale * outward, aUp, Vector2.zero, Color.white);
        }

        int jIndex = 0;
        for (int i = 1; i < aSegmentPts.Count; i++)
        {
            // Only quads 0-1 and 2-3 are filled, each 0.001 times miterScale wide, which leaves
            // the middle open.
            builder.AddTriangle(jIndex + 1, jIndex, jIndex + 4);
            builder.AddTriangle(jIndex + 1, jIndex + 4, jIndex + 5);

            builder.AddTriangle(jIndex + 3, jIndex + 2, jIndex + 6);
            builder.AddTriangle(jIndex + 3, jIndex + 6, jIndex + 7);

            jIndex += 4;
        }

        return builder.Flush(MeshTopology.Triangles, 1, 1, 1);
    }

    /// <summary>
    /// Adds two vertices per point, with U at 0 and 1 and V as path distance, and two triangles per
    /// segment.
    /// </summary>
    public static Mesh GenerateAnimationMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1)
    {
        if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
        {
            throw new System.ArgumentException();
        }
        aUp.Normalize();

        MeshBuilder builder = new MeshBuilder(/*vertices*/2 * aSegmentPts.Count,
                                              /*tris*/6 * (aSegmentPts.Count - 1),
                                              /*normals*/false,
                                              /*uvs*/false);

        float traceLength = 0;
        for (int i = 0; i < aSegmentPts.Count; i++)
        {
            Vector3 point = aSegmentPts[i];
            // Shifts only the emitted vertices along -z; the interior miter and V still read
            // unshifted points from the list.
            point.z -= 0.0001f;
            Vector3 movementDir;
            float miterScale = 1;
            if (i == 0)
            {
                movementDir = Vector3.Normalize(aSegmentPts[i + 1] - point);
            }
            else if (i == aSegmentPts.Count - 1)
            {
                movementDir = Vector3.Normalize(point - aSegmentPts[i - 1]);
            }
            else
            {
                Vector3 before = aSegmentPts[i - 1] - aSegmentPts[i];
                before -= Vector3.Dot(before, aUp) * aUp;
                before.Normalize();
                Vector3 after = aSegmentPts[i + 1] - aSegmentPts[i];
                after -= Vector3.Dot(after, aUp) * aUp;
                after.Normalize();

                movementDir = 0.5f * (after - before);
                movementDir = Vector3.Normalize(movementDir);

                float angle = 0.5f * Vector3.Angle(before, after);
                miterScale = 1.0f / Mathf.Sin(Mathf.Deg2Rad * angle);
            }

            Vector3 outward = Vector3.Cross(movementDir, aUp);
            builder.AddVert((point) + 0.5f * aWidth * miterScale * outward, aUp, new Vector2(0, traceLength), Color.white);
            builder.AddVert((point) - 0.5f * aWidth * miterScale * outward, aUp, new Vector2(1, traceLength), Color.white);

            if (i < aSegmentPts.Count - 1)
            {
                traceLength += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
            }
        }

        int jIndex = 0;
        for (int i = 1; i < aSegmentPts.Count; i++)
        {
            // Point i's vertices sit at indices 2i and 2i+1, so a stride of 2 joins each pair to
            // the next.
            builder.AddTriangle(jIndex + 1, jIndex, jIndex + 2);
            builder.AddTriangle(jIndex + 1, jIndex + 2, jIndex + 3);

            jIndex += 2;
        }

        return builder.Flush(MeshTopology.Triangles, 1, 1, 1);
    }

}
