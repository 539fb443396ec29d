/*
 * Drives the camera scripts through Host and checks the poses they leave. The shake test compares
 * the camera's local position with its rest pose and with a pose pushed back by the pushInAmount
 * it sets. The tilt test hands an animated pose over to CameraTilt. The last test starts the game
 * through Player and checks the rig's tilt, the zoom limits, and the confetti and sound on winning
 * a section's last level. Near comes from DrawingMeshTests through the static using.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Game.Tests.DrawingMeshTests;

namespace Game.Tests
{
    /// <summary>Camera effects: shakes on the parts' actions, the tilt toward the mouse, the zoom, the celebration.</summary>
    public class DrawingCameraTests : WorldTest
    {
        /// <summary>
        /// Distance between two rotations in degrees: the angle between where each sends forward,
        /// plus the angle between where each sends up. It is 0 only when both axes match, which
        /// fixes the whole rotation. Unlike Euler angles it has no wrap-around, where -5 reads as
        /// 355.
        /// </summary>
        static float Turn(Quaternion a, Quaternion b)
        {
            return Vector3.Angle(a * Vector3.forward, b * Vector3.forward) + Vector3.Angle(a * Vector3.up, b * Vector3.up);
        }

        static void NearAngles(float x, float y, Transform t)
        {
            Assert.True(Turn(Quaternion.Euler(x, y, 0), t.localRotation) < 0.05f, "expected (" + x + ", " + y + "), got " + t.localEulerAngles);
        }

        [Fact]
        public void PartsShakePushAndTwistTheCameraThenItComesBack()
        {
            var camera = new GameObject("Camera Shake");
            camera.transform.localPosition = new Vector3(0, 0, -1);
            var shake = camera.AddComponent<CameraShakeManager>().Set("shakeAmount", 0.1f).Set("pushInAmount", 0.5f).Set("twistAmount", 0.1f);
            var board = new Board();
            var battery = board.Add<Battery>("Battery");
            var wire = board.Wire(battery, board.Add<Led>("Led"));
            var flip = board.Add<Switch>("Switch");
            var button = board.Add<PushButton>("Button");
            var rotary = board.Add<RotarySwitchIn>("Rotary");
            board.Trace(battery, button);
            board.Activate();
            // 0.2 s lets the board settle before the rest pose is taken; back is where a push of
            // 0.5, the pushInAmount set above, leaves the camera.
            Host.Run(0.2f);
            var home = camera.transform.localPosition;
            var back = home + 0.5f * Vector3.back;

            Assert.True(wire.Cut());
            Assert.True(Vector3.Distance(home, camera.transform.localPosition) > 1e-5f);
            Host.Run(0.1f);
            Near(home, camera.transform.localPosition);

            // The switch pushes the camera back at once, with no step, and 0.1 s brings it home.
            // The push button pushes only after 0.1 s held down, and returns as soon as it is
            // released.
            flip.Flip();
            Near(back, camera.transform.localPosition);
            Host.Run(0.1f);
            Near(home, camera.transform.localPosition);

            button.PushDown();
            Host.Run(0.1f);
            Near(back, camera.transform.localPosition);
            button.Release();
            Near(home, camera.transform.localPosition);

            // The rotary switch twists rather than pushes; after 0.1 s the rotation must be
            // exactly identity, not just near it.
            rotary.Flip();
            Assert.True(Turn(Quaternion.identity, camera.transform.localRotation) > 1e-3f);
            Host.Run(0.1f);
            Assert.True(camera.transform.localRotation == Quaternion.identity);
            Near(home, camera.transform.localPosition);
        }

        [Fact]
        public void CameraTiltBlendsFromTheAnimatedPoseIntoTheTiltTowardTheMouse()
        {
            var camera = new GameObject("Camera");
            camera.AddComponent<Animator>();
            var tilt = camera.AddComponent<CameraTilt>();
            // With CameraTilt disabled, TurnOff must switch the Animator off, and one step later
            // the pose is still the animated (20, 10), so the blend starts from it rather than
            // jumping.
            tilt.enabled = false;
            var handOver = camera.AddComponent<TurnOffAnimator>();
            camera.transform.localEulerAngles = new Vector3(20, 10, 0);
            Host.MousePosition = new Vector3(960, 540, 0);
            Host.Step();

            handOver.TurnOff();
            Assert.False(camera.GetComponent<Animator>().enabled);
            Host.Step();
            NearAngles(20, 10, camera.transform);
            Host.Run(0.5f);
            // Half a second in, x has come down from 20 to between 12 and 13 on its way to 5. By
            // 1.1 s the pose is the mouse's (5, -5), and a later mouse move takes effect within
            // one step.
            Assert.InRange(camera.transform.localEulerAngles.x, 12f, 13f);
            Host.Run(0.6f);
            NearAngles(5, -5, camera.transform);
            Host.MousePosition = new Vector3(640, 360, 0);
            Host.Step();
            NearAngles(0, 0, camera.transform);
        }

        [Fact]
        public void CameraManagerTiltsZoomsWithinItsLimitsAndCelebrates()
        {
            Player.Start();
            var rig = CameraManager.Instance.transform;
            var camera = Camera.main.transform;
            NearAngles(0, 0, rig);

            Host.MousePosition = new Vector3(960, 180, 0);
            Host.Step();
            NearAngles(-5, -5, rig);

            float z = camera.localPosition.z;
            // One notch down moves the camera 0.1 along z; fifty notches down stop at -2 and fifty
            // up stop at -0.8, the zoom's limits.
            Host.ScrollWheel(-1);
            Host.Step();
            Assert.Equal(z - 0.1f, camera.localPosition.z, 4);
            Host.ScrollWheel(-50);
            Host.Step();
            Assert.Equal(-2f, camera.localPosition.z, 4);
            Host.ScrollWheel(50);
            Host.Step();
            Assert.Equal(-0.8f, camera.localPosition.z, 4);
            // With the mouse at x = -1 the scroll is ignored: z would become -0.9 but stays at
            // -0.8.
            Host.MousePosition = new Vector3(-1, 180, 0);
            Host.ScrollWheel(-1);
            Host.Step();
            Assert.Equal(-0.8f, camera.localPosition.z, 4);

            // Winning the last level of a section sets off the confetti, then the sound.
            var confetti = rig.GetComponentsInChildren<ParticleSystem>().Single();
            var sound = rig.GetComponent<AudioSource>();
            // Two MoveNext calls from First reach the third level, the one that ElementAt(2) later
            // finds defused.
            var level = MetaGame.Instance.Levels.First;
            level.MoveNext();
            level.MoveNext();
            Assert.True(level.IsLastInSection);
            MetaGame.Instance.PlayLevel(level);
            Player.Wait(1);
            Player.Click("Ready");
            Assert.False(confetti.isPlaying);
            Player.Click("Clock Switch");
            Player.Wait(3);
            Assert.True(MetaGame.Instance.Levels.AllLevels().ElementAt(2).Stats.Defused);
            Assert.True(confetti.isPlaying);
            Assert.Contains(sound.oneShotsPlayed, clip => clip.name == "Celebration");
        }
    }
}
