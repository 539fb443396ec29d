/*
 * Builds wires on a Board, aims the mouse at them through Host, and checks by asserting on
 * Cursor.current and the wire's child objects what happens when a LiveWire is hovered and clicked
 * in the MetaGame scene. LiveWire is called for each wire before board.Activate and Host.Step.
 * PointAt is called only after that step, because it reads the tube points that the
 * SegmentsBuilder holds. The second test covers an AnimatedCursor's frame timing and hotspot, then
 * the hand cursor on Level Select tiles.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.DrawingMeshTests;

namespace Game.Tests
{
    /// <summary>Cutting a live wire with the mouse, and the cursors that the mouse shows, in the MetaGame scene.</summary>
    public class DrawingWireCutTests : WorldTest
    {
        /// <summary>A wire from a battery to an LED on a board, drawn as tubes through three points in front of the main camera, with a LiveWire to click.</summary>
        static Wire LiveWire(Board board, string name, bool cutable)
        {
            var wire = board.Add<Wire>(name);
            wire.Cutable = cutable;
            // The wire is connected between a battery and an LED, so it sits in a powered circuit
            // rather than standing alone.
            board.Connect(board.Add<Battery>(name + " Battery"), wire);
            board.Connect(wire, board.Add<Led>(name + " Led"));
            // The three points go from y -0.1 up to 0.1 and back down, so the tube path bends, and
            // the curl of a cut half can be measured against it.
            AddTubes(wire.gameObject, Target(-0.3f, -0.1f), Target(0, 0.1f), Target(0.3f, -0.1f));
            var live = new GameObject("Live Wire");
            // Passing false to SetParent keeps the child's local position and rotation as they are
            // under the wire, rather than preserving its world placement.
            live.transform.SetParent(wire.transform, false);
            live.AddComponent<BoxCollider>();
            // The clickable part is a separate child holding both the BoxCollider and the
            // LiveWire, and the tests send their mouse messages to that child object.
            live.AddComponent<LiveWire>();
            return wire;
        }

        /// <summary>Puts the mouse over the wire's path, a third of the way along.</summary>
        static void PointAt(Wire wire)
        {
            var path = wire.GetComponent<SegmentsBuilder>().GeneratedTubeInnerPoints;
            // For a path of ten points the chosen index is 10 / 3 = 3. The point is in the wire's
            // local space, so TransformPoint moves it to world space and WorldToScreenPoint turns
            // it into the screen position the mouse needs.
            Host.MousePosition = Camera.main.WorldToScreenPoint(wire.transform.TransformPoint(path[path.Length / 3]));
        }

        [Fact]
        public void TheMouseCutsALiveWireIntoTwoBentHalvesUnlessItIsUncuttable()
        {
            Player.Start(editor: true);
            MetaGame.Instance.PlayerCanInteract = true;
            var board = new Board();
            var wire = LiveWire(board, "Wire", true);
            // Whole is built uncuttable and is used at the end as the control case: clicking it
            // must leave everything unchanged.
            var whole = LiveWire(board, "Whole", false);
            var near = LiveWire(board, "Near", true);
            // Shrinking Near's visible inner length lets the later cut in its first segment still
            // leave a half that is longer than this core.
            near.GetComponent<SegmentsBuilder>().WireParameters.InnerVisibleLength = 0.001f;
            board.Activate();
            Host.Step();
            var tubes = wire.GetComponent<SegmentsBuilder>();
            // Single also asserts that exactly one LiveWire exists under the wire.
            var live = wire.GetComponentsInChildren<LiveWire>().Single().gameObject;

            // Hovering shows the cutters, animated; leaving restores the arrow.
            PointAt(wire);
            Host.SendMouse(live, "OnMouseEnter");
            Assert.Equal("Cutters 1", Cursor.current.name);
            // After 0.2 s of hovering, the cursor has advanced from the first cutters frame to the
            // second.
            Host.Run(0.2f);
            Assert.Equal("Cutters 2", Cursor.current.name);
            Host.SendMouse(live, "OnMouseExit");
            Assert.Null(Cursor.current);

            // The mouse re-enters before the press, so the click happens while the wire is
            // hovered.
            Host.SendMouse(live, "OnMouseEnter");
            Host.SendMouse(live, "OnMouseDown");
            Assert.True(wire.IsCut);
            Assert.Null(Cursor.current);
            // Once the wire is cut, its LiveWire component is disabled and the hover cursor is
            // cleared.
            Assert.False(live.GetComponent<LiveWire>().enabled);
            // Time is run forward before the tubes and their halves are inspected.
            Host.Run(0.2f);
            Assert.False(tubes.OuterTube.gameObject.activeSelf);
            Assert.False(tubes.InnerTube.gameObject.activeSelf);
            var path = tubes.GeneratedTubeInnerPoints;
            // The reference cut point is the same third-of-path point that PointAt aimed at.
            var cut = path[path.Length / 3];
            foreach (var half in new[] { 1, 2 })
            {
                var outer = wire.transform.FindChild("OuterPart" + half);
                // Each half is a pair of children under the wire, OuterPart and InnerPart suffixed
                // 1 or 2. Only the inner mesh's vertices are compared with the path.
                var inner = wire.transform.FindChild("InnerPart" + half).GetComponent<MeshFilter>().mesh.vertices;
                Assert.True(outer.gameObject.activeInHierarchy);
                // Both halves reuse the whole outer tube's shared material rather than getting a
                // different one.
                Assert.Same(tubes.OuterTube.GetComponent<MeshRenderer>().sharedMaterial, outer.GetComponent<MeshRenderer>().sharedMaterial);
                // Each half runs from its end of the wire to near the cut, where it curls away from the path.
                Near(half == 1 ? path[0] : path.Last(), inner[0]);
                // Half 1 starts at the first path point and half 2 at the last, so the final
                // vertex of each inner mesh is its tip at the cut.
                Vector3 tip = inner.Last();
                // The tip must lie between 0.005 and 0.2 from the cut: a gap opens, but the tip
                // stays nearby.
                Assert.InRange(Vector3.Distance(cut, tip), 0.005f, 0.2f);
                // Every path point is more than 0.002 from the tip, so the tip has left the
                // original path instead of ending on it.
                Assert.True(path.Min(p => Vector3.Distance(p, tip)) > 0.002f);
            }

            // A cut in the first segment leaves a half of two points, still longer than its visible core.
            path = near.GetComponent<SegmentsBuilder>().GeneratedTubeInnerPoints;
            // The midpoint of the first two path points puts the cut inside the first segment.
            Host.MousePosition = Camera.main.WorldToScreenPoint(near.transform.TransformPoint((path[0] + path[1]) / 2));
            Host.SendMouse(near.GetComponentsInChildren<LiveWire>().Single().gameObject, "OnMouseDown");
            Assert.True(near.IsCut);
            Assert.NotNull(near.transform.FindChild("OuterPart1"));

            PointAt(whole);
            var wholeLive = whole.GetComponentsInChildren<LiveWire>().Single();
            Host.SendMouse(wholeLive.gameObject, "OnMouseDown");
            Assert.False(whole.IsCut);
            Assert.True(wholeLive.enabled);
            Assert.True(whole.GetComponent<SegmentsBuilder>().OuterTube.gameObject.activeSelf);
            Assert.Null(whole.transform.FindChild("OuterPart1"));
        }

        [Fact]
        public void AnimatedAndHandCursorsShowWhileTheMouseIsOver()
        {
            Player.Start();
            MetaGame.Instance.PlayerCanInteract = true;
            var frames = new[] { new Texture2D(32, 32) { name = "A" }, new Texture2D(32, 32) { name = "B" }, new Texture2D(32, 32) { name = "C" } };
            var hover = new GameObject("Hover");
            hover.AddComponent<AnimatedCursor>().Set("_Cursors", frames);
            Host.Step();
            Host.SendMouse(hover, "OnMouseEnter");
            Assert.Same(frames[0], Cursor.current);
            Assert.Equal(new Vector2(32, 16), Cursor.hotspot);
            Host.Run(0.15f);
            Assert.Same(frames[1], Cursor.current);
            Host.Run(0.1f);
            Assert.Same(frames[2], Cursor.current);
            Host.SendMouse(hover, "OnMouseExit");
            Host.Run(0.2f);
            Assert.Null(Cursor.current);

            Player.Click("Level Select");
            var tiles = Object.FindObjectsOfType<LevelSelectImage>();
            var next = tiles.Single(t => t.LevelIndex == MetaGame.Instance.NextLevelIndex);
            var locked = tiles.First(t => !t.Level.Stats.Defused && t != next);
            next.OnPointerEnter(new PointerEventData());
            Assert.Equal("Hand", Cursor.current.name);
            next.OnPointerExit(new PointerEventData());
            Assert.Null(Cursor.current);
            locked.OnPointerEnter(new PointerEventData());
            Assert.Null(Cursor.current);
        }
    }
}
