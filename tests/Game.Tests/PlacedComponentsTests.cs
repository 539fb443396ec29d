/*
 * Tests for components that only start when placed in a scene. Objects are built under an inactive
 * holder, and their fields are set before Wake activates them, as objects loading from a scene
 * are. Host then steps frames, and each test reads the result from text, audio one-shots,
 * transforms, render settings, animator parameters or log lines. Scenes are registered with
 * builder callbacks and loaded through Host. Close compares floats within a tolerance for position
 * checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Components that only a scene starts: each placed on objects, frames stepped, the result read.</summary>
    public class PlacedComponentsTests : WorldTest
    {
        /// <summary>
        /// 4410 samples at 44100 Hz is a 0.1-second clip. The tests match clips by name or by
        /// reference.
        /// </summary>
        static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

        /// <summary>An inactive holder: what is built under it wakes only on Wake(), with its fields set, as a scene's objects do.</summary>
        readonly GameObject _holder = new GameObject("Holder");

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with its own inactive
        /// holder.
        /// </summary>
        public PlacedComponentsTests() { _holder.SetActive(false); }

        GameObject Place(string name, params System.Type[] components)
        {
            // Passing false to SetParent keeps the local transform. The object stays inactive in
            // the hierarchy until Wake turns the holder on.
            var go = new GameObject(name, components);
            go.transform.SetParent(_holder.transform, false);
            return go;
        }

        void Wake() { _holder.SetActive(true); }

        static Camera MainCamera(Vector3 position)
        {
            // The MainCamera tag makes this the main camera, which the followers project through.
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.position = position;
            return cam.GetComponent<Camera>();
        }

        [Fact]
        public void FpsShowsTheInstantRateAndTheRateAveragedOverHalfASecond()
        {
            var text = Place("FPS", typeof(FPS)).GetComponent<Text>();
            Wake();
            Host.Run(0.25f);
            // After a quarter second the instant rate reads 60, but the averaged rate is still 0
            // because half a second has not yet passed.
            Assert.Equal("60 / 0", text.text);
            Host.Run(0.5f);
            Assert.Equal("60 / 60", text.text);
            // Frames of 1/30 second bring both values to 30.
            Host.Run(1.2f, 1f / 30f);
            Assert.Equal("30 / 30", text.text);
        }

        [Fact]
        public void ButtonSoundsPlayHoverUnhoverAndClickThroughThePointerEvents()
        {
            var go = Place("Button", typeof(Button), typeof(AudioSource), typeof(ButtonSounds));
            var sounds = go.GetComponent<ButtonSounds>();
            sounds.OnHoverSound = Clip("Hover");
            sounds.OffHoverSound = Clip("Unhover");
            sounds.ClickSound = Clip("Click");
            Wake();
            Host.Step();

            var source = go.GetComponent<AudioSource>();
            var pointer = new PointerEventData();
            sounds.OnPointerEnter(pointer);
            sounds.OnPointerExit(pointer);
            sounds.OnPointerDown(pointer);
            // The three one-shots are played in the order of the pointer calls.
            Assert.Equal(new[] { "Hover", "Unhover", "Click" }, source.oneShotsPlayed.Select(c => c.name));

            go.GetComponent<Button>().interactable = false;
            sounds.OnPointerEnter(pointer);
            sounds.OnPointerExit(pointer);
            // With the button not interactable, entering and leaving add no sounds.
            Assert.Equal(3, source.oneShotsPlayed.Count);
        }

        [Fact]
        public void AutoDestroyDestroysItsObjectOnceItsLifeSpanIsOver()
        {
            var go = Place("Spark", typeof(AutoDestroy));
            go.GetComponent<AutoDestroy>().LifeSpan = 0.5f;
            Wake();
            Host.Run(0.45f);
            // The object still exists at 0.45 seconds. After 0.55 seconds Unity's overloaded
            // equality reports the destroyed object as null.
            Assert.True(go != null);
            Host.Run(0.1f);
            Assert.True(go == null);
        }

        [Fact]
        public void PlacedInAScene_ChildrenHideBoomFiresAmbientHoldsAndTheMusicOutlivesTheScene()
        {
            GameObject music = null, menuOnly = null;
            Animator boom = null;
            Host.RegisterScene("Menu", 0, () =>
            {
                // The Panels object carries DisableOnLoad, and its two child panels are checked to
                // be inactive once the scene starts.
                menuOnly = new GameObject("Panels", typeof(DisableOnLoad));
                new GameObject("Panel").transform.SetParent(menuOnly.transform, false);
                new GameObject("Panel2").transform.SetParent(menuOnly.transform, false);
                music = new GameObject("Music", typeof(AudioSource), typeof(KeepMusic));
                boom = new GameObject("Boom", typeof(Animator), typeof(BoomImage)).GetComponent<Animator>();
                new GameObject("Lighting", typeof(AmbientIntensityController)).GetComponent<AmbientIntensityController>().DesiredAmbientIntensity = 0.3f;
            });
            Host.RegisterScene("Level", 1, () => new GameObject("Board"));
            // LoadFirstScene builds scene index 0, the Menu, and one Step lets its components
            // start.
            Host.LoadFirstScene();
            Host.Step();

            Assert.Equal(new[] { false, false }, new[] { 0, 1 }.Select(i => menuOnly.transform.GetChild(i).gameObject.activeSelf));
            Assert.True(boom.GetBool("Boom"));
            Assert.Equal(0.3f, RenderSettings.ambientIntensity);
            // The intensity is overwritten by hand, and the next frame shows the controller
            // setting it back to 0.3.
            RenderSettings.ambientIntensity = 1f;
            Host.Step();
            Assert.Equal(0.3f, RenderSettings.ambientIntensity);

            // The Level scene is loaded additively before Menu is unloaded, so the music object
            // can be checked once the Menu scene is gone.
            SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("Menu");
            Host.Step();
            Assert.True(menuOnly == null);
            Assert.True(music != null);
            // Unity keeps objects that survive scene loads in a scene with this name.
            Assert.Equal("DontDestroyOnLoad", music.scene.name);
        }

        [Fact]
        public void FollowersKeepTheirObjectOverTheirTargetThroughTheMainCamera()
        {
            var cam = MainCamera(new Vector3(0f, 1f, -10f));
            var target = new GameObject("Bomb").transform;
            target.position = new Vector3(2f, 0.5f, 3f);

            // A screen-space overlay canvas: world x,y are screen pixels, its centre at the screen's.
            var canvas = Place("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            var label = new GameObject("Label", typeof(RectTransform), typeof(FollowTransform)).transform;
            label.SetParent(canvas, false);
            label.GetComponent<FollowTransform>().SetTarget(target);
            // The target and the canvas are given before Wake, and the label projects the target
            // through the main camera onto the canvas.
            label.GetComponent<FollowTransform>()._Canvas = canvas;

            var marker = new GameObject("Marker", typeof(RectTransform)).GetComponent<RectTransform>();
            marker.SetParent(canvas, false);
            var follower = Place("Arrow", typeof(FollowRectTransform)).GetComponent<FollowRectTransform>();
            follower.SetTarget(marker);
            follower._Canvas = canvas;
            Wake();

            foreach (var at in new[] { new Vector3(900f, 200f, 5f), new Vector3(100f, 600f, 2f) })
            {
                marker.position = new Vector3(at.x, at.y, 0f);
                // Distance sets how deep the arrow is placed. The z checked below must equal it.
                follower.Distance = at.z;
                // The target moves by (-3, 1, 2) on each pass, to (-1, 1.5, 5) and then to (-4,
                // 2.5, 7).
                target.position += new Vector3(-3f, 1f, 2f);
                Host.Step();
                Vector3 screen = cam.WorldToScreenPoint(target.position);
                // The label's x and y must match the target's screen point within 0.01 pixels.
                Assert.Equal(new[] { screen.x, screen.y }, new[] { label.position.x, label.position.y }, new Close(0.01f));
                Vector3 arrow = cam.WorldToScreenPoint(follower.transform.position);
                // The arrow's world position, projected back, must give the marker's screen point
                // at the chosen depth.
                Assert.Equal(new[] { at.x, at.y, at.z }, new[] { arrow.x, arrow.y, arrow.z }, new Close(0.01f));
            }
        }

        [Fact]
        public void EventHandlers_TurnOffHandsTheCameraToTiltOpenBrowserOpensItsPageAndPlayClipPlays()
        {
            var camera = Place("Camera", typeof(Animator), typeof(CameraTilt), typeof(TurnOffAnimator));
            // The tilt is disabled at first, so the camera stays at identity until TurnOff enables
            // it.
            camera.GetComponent<CameraTilt>().enabled = false;
            var section = Place("Section", typeof(AudioSource), typeof(ProgressSection), typeof(OpenBrowser));
            var check = Clip("CheckMark");
            section.GetComponent<ProgressSection>().Set("_CheckMarkAudioClip", check);
            Wake();
            // The mouse is placed at the right edge of the screen, halfway up.
            Host.MousePosition = new Vector3(Screen.width, Screen.height / 2f, 0f);
            Host.Run(0.5f);
            Assert.Equal(Quaternion.identity, camera.transform.localRotation);

            camera.GetComponent<TurnOffAnimator>().TurnOff();
            Host.Run(1.5f);
            // DeltaAngle turns a yaw such as 350 into -10. The check expects about -10 degrees, to
            // two decimal places, with the mouse at the right edge.
            Assert.Equal(-10f, Mathf.DeltaAngle(0f, camera.transform.localEulerAngles.y), 2);
            Assert.False(camera.GetComponent<Animator>().enabled);
            Assert.True(camera.GetComponent<CameraTilt>().enabled);

            section.GetComponent<OpenBrowser>().OpenBrowserPage("https://example.com/register");
            // The page is checked through the OpenURL line that Host logs.
            Assert.Contains("Log: OpenURL: https://example.com/register", Host.Logs);
            section.GetComponent<ProgressSection>().PlayClip();
            Assert.Equal(new[] { check }, section.GetComponent<AudioSource>().oneShotsPlayed);
        }

        [Fact]
        public void LevelSelectMenuLaysTheTilesOutAFewFramesApartAndTurnsItsPagesWithinBounds()
        {
            // The player is started first so that MetaGame.Instance has a list of levels to show.
            Example.Player.Start();
            var levels = MetaGame.Instance.Levels.AllLevels().Select(l => l.SceneName).ToArray();

            var prefabs = new GameObject("Prefabs");
            // The holder is inactive so that the tile template never wakes. Only the copies the
            // menu makes under the grid do.
            prefabs.SetActive(false);
            var tile = new GameObject("Tile", typeof(Image), typeof(Animator), typeof(LevelSelectImage));
            tile.transform.SetParent(prefabs.transform, false);
            tile.GetComponent<LevelSelectImage>().Set("_LevelNameField", new GameObject("Name", typeof(Text)).GetComponent<Text>())
                .Set("_Border", new GameObject("Border", typeof(Image)).GetComponent<Image>())
                .Set("_HighlightImageAnimator", new GameObject("Highlight", typeof(Animator)).GetComponent<Animator>());

            var menu = Place("LevelSelect", typeof(Animator), typeof(LevelSelectMenu));
            var grid = new GameObject("Grid", typeof(RectTransform), typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            grid.transform.SetParent(menu.transform, false);
            grid.cellSize = new Vector2(100f, 80f);
            grid.spacing = new Vector2(20f, 10f);
            // 219 wide holds 1 cell, as 2 and the spacing between them take 220: 3 tiles on a page of 3 rows.
            ((RectTransform)grid.transform).sizeDelta = new Vector2(219f, 300f);
            var prev = Place("Prev", typeof(Button)).GetComponent<Button>();
            var next = Place("Next", typeof(Button)).GetComponent<Button>();
            // The grid, the tile prefab and both page buttons are written into the menu's private
            // fields before Wake.
            var select = menu.GetComponent<LevelSelectMenu>().Set("_Grid", grid).Set("_LevelButtonPrefab", tile)
                .Set("_PreviousPageButton", prev).Set("_NextPageButton", next);
            Wake();
            Assert.True(levels.Length > 3, "the curriculum fills more than one page");

            var animator = menu.GetComponent<Animator>();
            select.Show();
            Assert.True(animator.GetBool("Visible"));
            // Show places the first tile at once, the next one two frames later, and the rest
            // follow over the following frames.
            Assert.Equal(1, grid.transform.childCount);
            Host.Step();
            Assert.Equal(1, grid.transform.childCount);
            Host.Step();
            Assert.Equal(2, grid.transform.childCount);
            // 0.04 seconds per level is enough time for every tile to appear. The tiles must then
            // be in the same order as the levels.
            Host.Run(0.04f * levels.Length);
            Assert.Equal(levels, Enumerable.Range(0, grid.transform.childCount)
                .Select(i => grid.transform.GetChild(i).GetComponent<LevelSelectImage>().Level.SceneName));

            // This is the page count rounded up for three tiles a page. For example, 7 levels give
            // (7+2)/3 = 3 pages.
            int pages = (levels.Length + 2) / 3, turns = 0;
            Assert.False(prev.interactable);
            // The turn count is capped by pages so that the loop cannot run past the expected
            // number.
            for (; next.interactable && turns < pages; turns++)
            {
                select.NextPage();
                Assert.True(prev.interactable);
            }
            Assert.Equal(pages - 1, turns);
            animator.ResetTrigger("NextPage");
            select.NextPage();
            // On the last page NextPage leaves the trigger unset, because the trigger was reset
            // just before the call.
            Assert.False(animator.GetBool("NextPage"));
            for (; prev.interactable && turns > 0; turns--)
            {
                select.PrevPage();
                Assert.True(next.interactable);
            }
            Assert.Equal(0, turns);
            animator.ResetTrigger("PrevPage");
            select.PrevPage();
            // On the first page PrevPage likewise sets no trigger.
            Assert.False(animator.GetBool("PrevPage"));

            select.Hide();
            Host.Step();
            // One frame after Hide, the grid has no tiles left.
            Assert.Equal(0, grid.transform.childCount);
            Assert.False(animator.GetBool("Visible"));
        }

        /// <summary>
        /// Float equality within a tolerance, used for the element-wise checks on positions. This
        /// is not transitive.
        /// </summary>
        sealed class Close : System.Collections.Generic.IEqualityComparer<float>
        {
            readonly float _tolerance;
            public Close(float tolerance) { _tolerance = tolerance; }
            public bool Equals(float a, float b) { return System.Math.Abs(a - b) <= _tolerance; }
            /// <summary>
            /// A constant hash lets any two values within the tolerance share a bucket, so only
            /// Equals decides.
            /// </summary>
            public int GetHashCode(float value) { return 0; }
        }
    }
}
