/*
 * Builds wire tubes, wire paths, trace meshes and nine-patch panels, and checks their geometry
 * through vertex counts, positions, normals and uvs. Helpers at the top make targets, give an
 * inactive object a wire's tubes, compare vectors within a tolerance, and check a tube's ring
 * layout and that each triangle faces its normals. The wire-path and trace tests call the static
 * generators of WireMeshBuilder and TraceMeshBuilder directly. NinePatch is rebuilt through its
 * non-public Regenerate by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Wires, traces and panels drawn as meshes.</summary>
    public class DrawingMeshTests : WorldTest
    {
        /// <summary>
        /// A bare object at (x, y, 0) in world space, for a tube point to follow.
        /// </summary>
        internal static Transform Target(float x, float y)
        {
            var target = new GameObject("Target").transform;
            target.position = new Vector3(x, y, 0);
            return target;
        }

        /// <summary>Gives an asleep object a wire's tubes: a SegmentsBuilder and child points that follow the targets.</summary>
        internal static SegmentsBuilder AddTubes(GameObject wire, params Transform[] targets)
        {
            var builder = wire.AddComponent<SegmentsBuilder>();
            foreach (var target in targets)
            {
                var point = new GameObject("Point");
                // false keeps the point's local values under the wire instead of preserving its
                // world pose.
                point.transform.SetParent(wire.transform, false);
                point.AddComponent<WireFollowTransform>().Set("_Target", target);
            }
            return builder;
        }

        /// <summary>
        /// Passes when the points lie within tolerance of each other, 0.001 by default; the message
        /// shows both.
        /// </summary>
        internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
        }

        static void Near(Vector2 expected, Vector2 actual, float tolerance = 1e-3f)
        {
            Near(new Vector3(expected.x, expected.y, 0), new Vector3(actual.x, actual.y, 0), tolerance);
        }

        /// <summary>Every triangle faces the way its vertices' normals lean.</summary>
        static void AssertFacing(Mesh mesh)
        {
            // The cross product of a triangle's two edges from its first vertex points out of its
            // front by winding order. It must lie on the same side as the sum of the three vertex
            // normals.
            var v = mesh.vertices;
            var n = mesh.normals;
            var t = mesh.triangles;
            for (int i = 0; i < t.Length; i += 3)
                Assert.True(Vector3.Dot(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]), n[t[i]] + n[t[i + 1]] + n[t[i + 2]]) > 0, "triangle " + i / 3);
        }

        /// <summary>A capped tube along the path: a ring per point plus two caps, its last ring at the radius round the last point.</summary>
        static void AssertTube(Transform tube, Vector3[] path, float diameter, int divisions)
        {
            Assert.True(tube.gameObject.activeInHierarchy);
            var mesh = tube.GetComponent<MeshFilter>().mesh;
            // Worked for 4 divisions and 3 points: rings of 5 vertices, seam doubled, for 3 points
            // plus 2 cap rings, and 2 cap centres, give 5 × 5 + 2 = 27. The sides take 6 × 4 × 2 =
            // 48 indices and the caps 24, so 6 × 4 × 3 = 72.
            Assert.Equal((divisions + 1) * (path.Length + 2) + 2, mesh.vertexCount);
            Assert.Equal(6 * divisions * path.Length, mesh.triangles.Length);
            var v = mesh.vertices;
            // The layout is cap centre, cap ring, then one ring per point. The first path ring
            // starts at divisions + 2, so for 4 divisions and 3 points the last starts at 6 + 2 ×
            // 5 = 16.
            int lastRing = divisions + 2 + (path.Length - 1) * (divisions + 1);
            for (int j = 0; j <= divisions; j++)
                Assert.Equal(diameter / 2, Vector3.Distance(path.Last(), v[lastRing + j]), 4);
            AssertFacing(mesh);
        }

        [Fact]
        public void WireTubesFollowTheirTargetsAndRebuildWhenOneMoves()
        {
            // The root is inactive while AddTubes adds the components; they run once it is set
            // active, and one step builds the tubes.
            var root = new GameObject("Wire");
            root.transform.position = new Vector3(1, 2, 0);
            root.SetActive(false);
            var end = Target(3, 2);
            var wire = AddTubes(root, Target(1, 2), Target(2, 3), end);
            root.SetActive(true);
            Host.Step();

            var p = wire.WireParameters;
            var inner = wire.GeneratedTubeInnerPoints;
            var outer = wire.GeneratedTubeOuterPoints;
            // The points are local to the root at (1, 2, 0). The targets at (1, 2), (2, 3) and (3,
            // 2) become 0, (1, 1) and (2, 0), and the path need only pass within 0.1 of the middle
            // one.
            Near(Vector3.zero, inner[0]);
            Near(new Vector3(2, 0, 0), inner.Last());
            Assert.True(inner.Min(v => Vector3.Distance(v, new Vector3(1, 1, 0))) < 0.1f);
            Assert.Equal(p.InnerVisibleLength, Vector3.Distance(inner[0], outer[0]), 4);
            Assert.Equal(p.InnerVisibleLength, Vector3.Distance(inner.Last(), outer.Last()), 4);
            AssertTube(wire.InnerTube, inner, p.InnerDiameter, p.NumDivisions);
            AssertTube(wire.OuterTube, outer, p.Diameter, p.NumDivisions);

            // Moving the last target to (3, 0) is picked up on the next step: the inner path now
            // ends at (2, -2) locally, and both tubes are rebuilt to the new paths.
            end.position = new Vector3(3, 0, 0);
            Host.Step();
            Near(new Vector3(2, -2, 0), wire.GeneratedTubeInnerPoints.Last());
            AssertTube(wire.InnerTube, wire.GeneratedTubeInnerPoints, p.InnerDiameter, p.NumDivisions);
            AssertTube(wire.OuterTube, wire.GeneratedTubeOuterPoints, p.Diameter, p.NumDivisions);
        }

        /// <summary>
        /// Ends must match within 1e-5. Each segment may exceed maxLength by up to 15%, and each
        /// turn between consecutive segments may reach twice maxAngle.
        /// </summary>
        static void AssertPath(Vector3[] points, Vector3 start, Vector3 end, float maxLength, float maxAngle)
        {
            Near(start, points[0], 1e-5f);
            Near(end, points.Last(), 1e-5f);
            for (int i = 1; i < points.Length; i++)
            {
                Assert.True(Vector3.Distance(points[i - 1], points[i]) <= maxLength * 1.15f, "segment " + i);
                if (i > 1) Assert.True(Vector3.Angle(points[i - 1] - points[i - 2], points[i] - points[i - 1]) <= maxAngle * 2, "turn " + i);
            }
        }

        [Fact]
        public void WirePointsKeepTheirSegmentsShortAndTheirTurnsGentle()
        {
            var line = WireMeshBuilder.GeneratePoints(Vector3.zero, Vector3.right, new Vector3(10, 0, 0), Vector3.right, 0.5f);
            // A straight 10-unit run with segments of at most 0.5 needs at least 20 segments, so
            // 21 points, all on the x axis.
            AssertPath(line, Vector3.zero, new Vector3(10, 0, 0), 0.5f, 5);
            Assert.True(line.Length >= 21);
            Assert.All(line, v => Near(new Vector3(v.x, 0, 0), v, 1e-5f));

            // With the start tangent up and the end tangent down the path arches: it leaves within
            // 5° of up and arrives within 5° of down.
            var arch = WireMeshBuilder.GeneratePoints(Vector3.zero, new Vector3(0, 3, 0), new Vector3(4, 0, 0), new Vector3(0, -3, 0), 0.5f, 5);
            AssertPath(arch, Vector3.zero, new Vector3(4, 0, 0), 0.5f, 5);
            Assert.True(Vector3.Angle(Vector3.up, arch[1] - arch[0]) <= 5);
            Assert.True(Vector3.Angle(Vector3.down, arch.Last() - arch[arch.Length - 2]) <= 5);

            var knots = new[] { Vector3.zero, new Vector3(1, 1, 0), new Vector3(2, 0, 0), new Vector3(3, 1, 0) };
            var spline = WireMeshBuilder.GeneratePoints(knots, 0.2f, 5);
            AssertPath(spline, knots[0], knots[3], 0.2f, 5);
            Assert.All(knots, k => Assert.True(spline.Min(v => Vector3.Distance(v, k)) < 0.05f));
        }

        [Fact]
        public void WireMeshBuilderRefusesBadArguments()
        {
            // A zero numeric argument is refused, and a null array gives ArgumentNullException.
            // Two points with one-element second and third arrays are accepted here. A lone point
            // is refused by GeneratePoints and GenerateMesh alike.
            Vector3[] two = { Vector3.zero, Vector3.one }, one = { Vector3.zero }, none = { };
            Vector3 o = Vector3.zero, x = Vector3.right;
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(o, x, x, x, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(o, x, x, x, 1, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(o, x, x, x, 1, 10, 0));
            Assert.Throws<ArgumentNullException>(() => WireMeshBuilder.GeneratePoints(null, one, one));
            Assert.Throws<ArgumentNullException>(() => WireMeshBuilder.GeneratePoints(two, null, one));
            Assert.Throws<ArgumentNullException>(() => WireMeshBuilder.GeneratePoints(two, one, null));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(two, two, one));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(two, one, two));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(one, none, none));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(two, one, one, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(two, one, one, 1, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(two, one, one, 1, 10, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(one));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GenerateMesh(one));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GenerateMesh(two, 0));
            Assert.Throws<ArgumentException>(() => WireMeshBuilder.GenerateMesh(two, 1, 0));
        }

        [Fact]
        public void WireTubeHasRingsCapsNormalsAndUvs()
        {
            var path = new[] { Vector3.zero, new Vector3(0, 0, 1), new Vector3(0, 0, 3) };
            var capped = WireMeshBuilder.GenerateMesh(path, 1, 4);
            // Diameter 1, 4 divisions, 3 points, giving the 27 and 72 worked in AssertTube. Vertex
            // 0 is the start cap's centre facing back, and vertex 26 the end cap's centre facing
            // forward.
            Assert.Equal(27, capped.vertexCount);
            Assert.Equal(72, capped.triangles.Length);
            AssertFacing(capped);
            var v = capped.vertices;
            var n = capped.normals;
            Near(Vector3.zero, v[0]);
            Near(Vector3.back, n[0]);
            Near(path[2], v[26]);
            Near(Vector3.forward, n[26]);

            // The open form drops both caps: 3 rings of 5 vertices, and 6 × 4 × 2 = 48 indices.
            var open = WireMeshBuilder.GenerateMesh(path, 1, 4, true);
            Assert.Equal(15, open.vertexCount);
            Assert.Equal(48, open.triangles.Length);
            AssertFacing(open);
            v = open.vertices;
            n = open.normals;
            var uv = open.uv;
            float[] along = { 0, 1, 3 };
            for (int ring = 0; ring < 3; ring++)
                for (int j = 0; j <= 4; j++)
                {
                    // Each vertex lies at radius 0.5 from its point, so twice its offset is the
                    // unit normal. U runs j / 4 round the ring, 0 to 1 over the doubled seam. V is
                    // the distance along the path: 0, 1, 3.
                    int i = ring * 5 + j;
                    Assert.Equal(0.5f, Vector3.Distance(path[ring], v[i]), 4);
                    Near((v[i] - path[ring]) * 2, n[i]);
                    Near(new Vector2(j / 4f, along[ring]), uv[i]);
                }
        }

        [Fact]
        public void TraceMeshesHaveTheirStripsCornersNormalsAndUvs()
        {
            // An L: along x, then a left turn up y; the board faces the camera (back).
            var path = new[] { Vector3.zero, Vector3.right, new Vector3(1, 1, 0) };
            var trace = TraceMeshBuilder.GenerateMesh(path, Vector3.back, 0.5f);
            var outline = TraceMeshBuilder.GenerateBoardMesh(path, Vector3.back, 0.5f);
            var current = TraceMeshBuilder.GenerateAnimationMesh(path, Vector3.back, 0.5f);
            // The trace has 4 vertices across each of 3 points, and 3 quads across each of 2 gaps,
            // so 3 × 2 × 2 × 3 = 36 indices. The outline is 2 strips of 2 across, and the current
            // 1 strip.
            Assert.Equal(new[] { 12, 12, 6 }, new[] { trace.vertexCount, outline.vertexCount, current.vertexCount });
            Assert.Equal(new[] { 36, 24, 12 }, new[] { trace.triangles.Length, outline.triangles.Length, current.triangles.Length });
            foreach (var mesh in new[] { trace, outline, current })
            {
                AssertFacing(mesh);
                // No vertex a triangle uses may have a normal leaning away from the camera, beyond
                // rounding.
                Assert.All(mesh.triangles, i => Assert.True(Vector3.Dot(Vector3.back, mesh.normals[i]) > -1e-5f));
            }

            // The trace: outer, inner, inner, outer across; mitred at the corner; U across, V along.
            var v = trace.vertices;
            var n = trace.normals;
            var uv = trace.uv;
            // With half-width 0.25, the corner's vertices 4 to 7 are pushed along the mitre: the
            // inside of the left turn at (0.75, 0.25), the outside at (1.25, -0.25).
            Near(new Vector3(0.75f, 0.25f, 0), v[5]);
            Near(new Vector3(1.25f, -0.25f, 0), v[6]);
            Near(new Vector3(0.749f, 0.251f, 0), v[4]);
            // The outer vertices lean, up at the +y edge and down at the -y edge, while the inner
            // ones face the camera.
            Near(Vector3.up, n[0]);
            Near(Vector3.back, n[1]);
            Near(Vector3.down, n[3]);
            // V is the distance along the path: 1 at the corner, 2 at the end.
            Near(new Vector2(0.002f, 1), uv[5], 1e-5f);
            Near(new Vector2(1, 2), uv[11], 1e-5f);

            // The outline: two edge strips, their inner vertices leaning to the middle.
            Near(new Vector3(0, 0.252f, 0), outline.vertices[0]);
            Near(Vector3.down, outline.normals[1]);
            Near(Vector3.up, outline.normals[2]);

            // The current: one strip a little in front of the trace, V along.
            Near(new Vector3(1.25f, 1, -0.0001f), current.vertices[5], 1e-5f);
            Near(new Vector2(1, 2), current.uv[5], 1e-5f);
        }

        static void Regenerate(NinePatch patch)
        {
            // Regenerate is a non-public instance method, so it is looked up and called through
            // reflection to rebuild on demand.
            typeof(NinePatch).GetMethod("Regenerate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(patch, null);
        }

        [Fact]
        public void NinePatchKeepsItsBordersAtTheirWorldSize()
        {
            var parent = new GameObject("Panel");
            parent.transform.localScale = new Vector3(2, 1, 1);
            var go = new GameObject("Nine Patch");
            go.transform.SetParent(parent.transform, false);
            // World scale is the parent's times the local one: 2 × 0.4 = 0.8 on x, 1 × 0.25 = 0.25
            // on y.
            go.transform.localScale = new Vector3(0.4f, 0.25f, 1);
            var texture = new Texture2D(64, 64);
            var source = new Material("Panel");
            var red = new Color(1, 0, 0, 1);
            var patch = go.AddComponent<NinePatch>().Set("_material", source).Set("_texture", texture).Set("_color", red)
                .Set("_meshBorder", new Vector2(0.1f, 0.05f)).Set("_textureBorder", new Vector2(0.25f, 0.2f));
            Regenerate(patch);

            var mesh = go.GetComponent<MeshFilter>().mesh;
            // Nine quads of 4 vertices and 2 triangles each.
            Assert.Equal(36, mesh.vertexCount);
            Assert.Equal(54, mesh.triangles.Length);
            AssertFacing(mesh);
            Assert.All(mesh.normals, normal => Near(Vector3.back, normal));
            // The centre: borders of 0.1 and 0.05 world units at a world scale of (0.8, 0.25).
            var v = mesh.vertices;
            // Local border is world border over world scale: 0.1 / 0.8 = 0.125 and 0.05 / 0.25 =
            // 0.2. That puts the centre's corner at 0.375 and 0.3, and its uv is 1 minus the
            // texture border.
            Near(new Vector3(0.375f, 0.3f, 0), v[0]);
            Near(new Vector3(-0.375f, -0.3f, 0), v[2]);
            Near(new Vector2(0.75f, 0.8f), mesh.uv[0]);
            Near(new Vector2(0.25f, 0.2f), mesh.uv2[2]);
            // Every corner of the unit quad meets its texture's corner.
            for (int i = 0; i < v.Length; i++)
                if (Math.Abs(v[i].x) == 0.5f && Math.Abs(v[i].y) == 0.5f)
                    Near(new Vector2(v[i].x + 0.5f, v[i].y + 0.5f), mesh.uv[i]);
            var material = go.GetComponent<MeshRenderer>().sharedMaterial;
            // The renderer gets a copy carrying the texture and red, while the source keeps its
            // white.
            Assert.NotSame(source, material);
            Assert.Same(texture, material.mainTexture);
            Assert.Equal(red, material.color);
            Assert.Equal(Color.white, source.color);

            // Again, on an object that has its filter and renderer, and without the centre: the old copy goes.
            var filter = go.GetComponent<MeshFilter>();
            // Without the centre there are 8 quads, so 32 vertices. The filter and renderer are
            // reused, and the earlier copy compares equal to null, as a destroyed Unity object
            // does.
            patch.Set("_FillCenter", false);
            Regenerate(patch);
            Host.Step();
            Assert.Same(filter, go.GetComponents<MeshFilter>().Single());
            Assert.Single(go.GetComponents<MeshRenderer>());
            Assert.Equal(32, filter.mesh.vertexCount);
            Assert.True(material == null);
            Assert.True(go.GetComponent<MeshRenderer>().sharedMaterial != null);
        }
    }
}
