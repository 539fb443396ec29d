/*
 * Builds the whole MetaGame scene in one pass and wires each screen into MetaGame and MainUI
 * through their serialized fields. Build first makes every object it will need, screen by screen
 * and parent before child, and keeps each one in a local. It then writes those locals into the
 * screens' fields and last into MainUI and MetaGame, so every reference already exists when it is
 * assigned. The helpers at the bottom each make one kind of UI object: a RectTransform object, a
 * titled screen, a label, a button with its sounds, a toggle or a field. The asset helpers make
 * sprites, cursors, silent clips and text assets from the .txt files beside the program.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The MetaGame scene, as its scene file would hold it: MetaGame, the camera rig, music, and MainUI with
    /// every screen, their buttons and toggles wired to the game's handlers, blank placeholder art and
    /// sounds, and the text assets read from the .txt files shipped in src/. The "prefabs" that the screens
    /// instantiate sit under the inactive "Prefabs" object, asleep as prefab assets are.
    /// Objects are named as a player would call them; Player.Screen prints the screens by their titles.
    /// </summary>
    public static class MetaGameScene
    {
        /// <summary>Builds the scene's objects; the stand-in calls it while the scene loads.</summary>
        public static void Build()
        {
            // MetaGame is created first because the buttons below take its handler methods as
            // delegates. Each delegate is bound to this one instance.
            var meta = new GameObject("MetaGame").AddComponent<MetaGame>();
            // Assigned only once the Registration object is built further down. The Register
            // button's lambda captures this variable rather than its value, so it reads the
            // finished object when clicked, not the null held now.
            Registration registration = null;

            // Camera rig: tilt and zoom, shake, the main camera.
            var rig = new GameObject("Camera Manager");
            // This Animator is not used by the rig's own components; it goes to MetaGame as
            // _CameraManagerAnimRoot in the final chain.
            var rigAnimator = rig.AddComponent<Animator>();
            rig.AddComponent<AudioSource>();
            // The confetti ParticleSystem sits on its own child object and becomes the rig's only
            // celebration effect.
            var confetti = Child<ParticleSystem>("Confetti", rig.transform);
            // AnimationCurve.Linear(0, 0, 1, 1) is a straight line from (0,0) to (1,1), so the
            // curve returns its input across [0,1]; for example, 0.25 in gives 0.25 out.
            rig.AddComponent<CameraManager>()
                .Set("TiltCurve", AnimationCurve.Linear(0, 0, 1, 1))
                .Set("_CelebrationFX", new[] { confetti })
                .Set("_CelebrationClip", Sound("Celebration"));
            // The shake object sits between the rig and the camera, so anything it does to its own
            // transform carries the camera with it.
            var shake = Child<CameraShakeManager>("Camera Shake", rig.transform);
            var camera = Child<Camera>("Main Camera", shake.transform);
            // The MainCamera tag is what Unity's Camera.main looks up; MetaGame also gets this
            // camera directly as _MainCamera.
            camera.tag = "MainCamera";
            // A local offset of -0.8 on z sets the camera back from the shake object along its
            // forward axis.
            camera.transform.localPosition = new Vector3(0, 0, -0.8f);

            // The Music object is created with KeepMusic already on it, and the AudioSource added
            // afterwards is what MetaGame gets as _MusicSoundSource.
            var music = new GameObject("Music", typeof(KeepMusic)).AddComponent<AudioSource>();
            // Breathing has its own AudioSource, so it can play alongside the music; MetaGame
            // receives it as _BreathingSoundSource.
            var breathing = new GameObject("Breathing").AddComponent<AudioSource>();

            // Main UI and its screens, back to front.
            var ui = Ui("Main UI", null).AddComponent<MainUI>();
            // Every screen below is made a child of this canvas object.
            ui.gameObject.AddComponent<Canvas>();
            var root = ui.transform;
            // The frame counter is an empty label with FPS attached, placed before the screens.
            Label(root, "FPS", "").gameObject.AddComponent<FPS>();

            // Background and Fader are opaque screens with a plain Image; MainUI gets their
            // Animators, not the Images.
            var background = Screen("Background", "Background", root, true);
            background.AddComponent<Image>();
            background.GetComponent<Animator>().SetBool("Visible", true); // its controller starts it shown
            var fader = Screen("Fader", "Fader", root, true);
            fader.AddComponent<Image>();

            var mainMenu = Screen("Main Menu", "Main Menu", root);
            var logo = Ui("Logo", mainMenu.transform);
            logo.AddComponent<Animator>();
            Label(logo.transform, "Logo Text", "DEFUSE THE BOARD");
            var gradient = Ui("Gradient", mainMenu.transform);
            gradient.AddComponent<Animator>();
            var copyright = Ui("Copyright", mainMenu.transform);
            copyright.AddComponent<Animator>();
            Label(copyright.transform, "Copyright Text", "Placeholder art and sounds");
            // The inner Menu screen has an empty title, and its Animator becomes MainUI's
            // _MenuGroupAnimator.
            var menu = Screen("Menu", "", mainMenu.transform);
            // New Game gets its Animator straight away, and the other four menu buttons get theirs
            // in the loop below. MainUI's chain reads each one with GetComponent<Animator>(),
            // which would give null without it.
            var newGame = AddButton(menu.transform, "New Game", "New Game", meta.StartNewGame);
            newGame.gameObject.AddComponent<Animator>();
            // The shadow is added first and the image second, so the image is the later child and
            // draws above the shadow. MainUI takes both Images together with the New Game and
            // Continue sprites.
            var newGameShadow = Ui("New Game Shadow", newGame.transform).AddComponent<Image>();
            var newGameImage = Ui("New Game Image", newGame.transform).AddComponent<Image>();
            var continueButton = AddButton(menu.transform, "Continue", "Continue", meta.Continue);
            AddButton(menu.transform, "Level Select", "Level Select", meta.GoToLevelSelection);
            var options = AddButton(menu.transform, "Options", "Options", meta.GoToOptionsMenu);
            var credits = AddButton(menu.transform, "Credits", "Credits", meta.GoToCreditsScreen);
            var quit = AddButton(menu.transform, "Quit", "Quit", meta.StartQuitGame);
            // Register runs two calls in order on the captured registration: EnableForm, then
            // EnterEditForm.
            AddButton(menu.transform, "Register", "Register", () => { registration.EnableForm(); registration.EnterEditForm(); });
            // Level Select is left out of this loop; MainUI reads no Animator for that button.
            foreach (var button in new[] { continueButton, options, credits, quit }) button.gameObject.AddComponent<Animator>();

            // The level menu is not opaque, so the board stays visible behind it.
            var levelMenu = Screen("Level Menu", "Level Menu", root).AddComponent<LevelMenu>();
            AddButton(levelMenu.transform, "Pause", "Pause", meta.PauseGame);
            // Only the Fast Forward button's transform is stored in the level menu's
            // _FastForwardButton; the Button itself only carries the FastForward listener.
            var fastForward = AddButton(levelMenu.transform, "Fast Forward", "I'm Done!", meta.FastForward);
            var progressBar = Ui("Level Progress", levelMenu.transform).AddComponent<LevelProgressBar>();
            // The scene number label starts inactive and reaches MainUI as _DebugSceneNumber.
            var sceneNumber = Label(levelMenu.transform, "Scene Number", "");
            sceneNumber.gameObject.SetActive(false);
            levelMenu.Set("_FastForwardButton", fastForward.transform);

            // The level select screen gets its own AudioSource, and in the field chain below a
            // ScrollRect too, both on the same object as LevelSelectMenu2.
            var levelSelect = Screen("Level Select", "Level Select", root, true).AddComponent<LevelSelectMenu2>();
            levelSelect.gameObject.AddComponent<AudioSource>();
            // The Grid's RectTransform is passed twice: to the level select menu as _Grid and to
            // MainUI as _LevelSelectButtonsRoot.
            var grid = Ui("Grid", levelSelect.transform).AddComponent<HorizontalLayoutGroup>();
            AddButton(levelSelect.transform, "Level Select Main Menu", "Main Menu", meta.GoToMainMenu);

            // Each toggle passes itself to a MainUI setter whenever its value changes; the help
            // text goes to an OptionButton on the toggle.
            var optionsScreen = Screen("Options", "Options", root, true).AddComponent<OptionsScreen>();
            var helpText = Label(optionsScreen.transform, "Help Text", "");
            var musicToggle = AddToggle(optionsScreen.transform, "Music", "Plays music in menus and levels.", ui.SetBackgroundMusicFromToggle);
            var timerToggle = AddToggle(optionsScreen.transform, "Timer Sounds", "Timers and boxes beep as they count.", ui.SetTimerFXFromToggle);
            var explosionToggle = AddToggle(optionsScreen.transform, "Explosion Sounds", "A bang when a bomb goes off.", ui.SetExplosionFXFromToggle);
            var currentsToggle = AddToggle(optionsScreen.transform, "Show Currents", "Shows the current flowing in traces.", ui.SetShowCurrentsFromToggle);
            var longToggle = AddToggle(optionsScreen.transform, "Long Timers", "Timers last five times longer.", ui.SetLongTimersFromToggle);
            AddButton(optionsScreen.transform, "Options Main Menu", "Main Menu", meta.GoToMainMenu);

            var creditScreen = Screen("Credits", "Credits", root, true).AddComponent<CreditScreen>();
            // The ScrollRect sits on the credits screen's own object, next to CreditScreen, which
            // receives it as _ScrollRect.
            var creditsScroll = creditScreen.gameObject.AddComponent<ScrollRect>();
            var creditsText = Label(creditScreen.transform, "Credits Text", "");
            AddButton(creditScreen.transform, "Credits Main Menu", "Main Menu", meta.GoToMainMenu);
            // The credits text comes from Credits.txt when the scene is built. TextFile throws if
            // that file is missing beside the program, and Build stops there.
            creditScreen.Set("_CreditFile", TextFile("Credits.txt")).Set("_TextField", creditsText)
                .Set("_ScrollRect", creditsScroll).Set("_ScrollSpeed", 0.25f);

            // The section progress menu keeps its section template in the Prefabs holder and its
            // Sections root here; both are set in the field chain below.
            var sectionProgress = Screen("Section Progress", "Section Progress", root, true).AddComponent<SectionProgressMenu>();
            sectionProgress.gameObject.AddComponent<AudioSource>();
            var progressTitle = Label(sectionProgress.transform, "Progress Title", "Your progress");
            var sections = Ui("Sections", sectionProgress.transform);
            // This button is built with no listener; only the button and its label are stored, as
            // _MainMenuButton and _MainMenuButtonText.
            var progressMainMenu = AddButton(sectionProgress.transform, "Progress Main Menu", "Main Menu", null);

            var winScreen = Screen("Win Screen", "Defused", root).AddComponent<WinScreen>();
            // The CanvasGroup on the win screen is what MetaGame receives as _EndOfLevel.
            var endOfLevel = winScreen.gameObject.AddComponent<CanvasGroup>();
            var victoryText = Label(winScreen.transform, "Victory Message", "");
            // Next both calls PlayNextLevel and is stored as the win screen's _NextButton.
            var next = AddButton(winScreen.transform, "Next Level", "Next", meta.PlayNextLevel);
            AddButton(winScreen.transform, "Replay", "Replay", meta.ReplayLevel);
            AddButton(winScreen.transform, "Win Main Menu", "Main Menu", meta.GoToMainMenu);
            winScreen.Set("_CongratulationTextField", victoryText).Set("_NextButton", next);

            var winSection = Screen("Win Section", "Section Complete", root).AddComponent<WinSection>();
            var sectionText = Label(winSection.transform, "Section Message", "");
            // The click first hides the win section through MainUI and only then asks MetaGame for
            // the next section.
            var nextSection = AddButton(winSection.transform, "Next Section", "Next Section", () => { ui.HideWinSection(); meta.GoToNextSection(); });
            AddButton(winSection.transform, "Section Main Menu", "Main Menu", meta.GoToMainMenu);
            winSection.Set("_CongratulationTextField", sectionText).Set("_NextButton", nextSection);

            var loseScreen = Screen("Lose Screen", "Boom", root).AddComponent<LoseScreen>();
            // The explosion clip is set on the lose screen's own AudioSource rather than in a
            // serialized field.
            loseScreen.gameObject.AddComponent<AudioSource>().clip = Sound("Explosion");
            var deathText = Label(loseScreen.transform, "Death Message", "");
            AddButton(loseScreen.transform, "Retry", "Retry", meta.ReplayLevel);
            AddButton(loseScreen.transform, "Lose Main Menu", "Main Menu", meta.GoToMainMenu);
            loseScreen.Set("_SorryTextField", deathText);

            // Resume calls UnpauseGame, while Restart calls ReplayLevel, the same handler as the
            // lose screen's Retry.
            var pauseMenu = Screen("Pause Menu", "Paused", root).AddComponent<PauseMenu>();
            AddButton(pauseMenu.transform, "Resume", "Resume", meta.UnpauseGame);
            AddButton(pauseMenu.transform, "Restart", "Restart", meta.ReplayLevel);
            AddButton(pauseMenu.transform, "Pause Main Menu", "Main Menu", meta.GoToMainMenu);

            // End Of Demo gets no script of its own; MainUI only drives it through its Animator,
            // as _EndOfDemoAnimator.
            var endOfDemo = Screen("End Of Demo", "The End", root, true);
            Label(endOfDemo.transform, "End Text", "That was the last board. Thanks for playing!");
            AddButton(endOfDemo.transform, "End Credits", "Credits", meta.GoToCreditsScreen);
            AddButton(endOfDemo.transform, "End Main Menu", "Main Menu", meta.GoToMainMenu);

            // The two ready boxes are parented to the UI root, not to the ready screen, so they
            // show and hide apart from it.
            var readyScreen = Screen("Ready Screen", "Get Ready", root).AddComponent<ReadyScreen>();
            var readyMessage = ReadyBox("Ready Message", "Ready?", root);
            // The boss box is stored twice in MainUI: as _ReadyMessageBoss, and by its
            // RectTransform as _ReadyMessageBox.
            var bossReadyMessage = ReadyBox("Boss Ready Message", "Last Board Of The Section: Ready?", root);

            // The three anchors are bare RectTransforms that only mark positions. The three dialog
            // boxes are all built under the left one.
            var left = Ui("Left Dialog Anchor", root).GetComponent<RectTransform>();
            var right = Ui("Right Dialog Anchor", root).GetComponent<RectTransform>();
            var center = Ui("Center Dialog Anchor", root).GetComponent<RectTransform>();

            var tutorialBox = Screen("Tutorial Box", "Tutorial", root).AddComponent<TutorialBox>();
            var tutorialText = Label(tutorialBox.transform, "Tutorial Text", "");
            // Next has no listener here; the tutorial box takes it as _OkButton and its "Next >>"
            // label as _OkTextField.
            var tutorialNext = AddButton(tutorialBox.transform, "Next", "Next >>", null);
            var shadow = Ui("Shadow", tutorialBox.transform).AddComponent<Image>();
            // The default shadow colour is black at half opacity: alpha 0.5.
            tutorialBox.Set("_OkButton", tutorialNext).Set("_TextField", tutorialText).Set("_OkTextField", LabelOf(tutorialNext))
                .Set("_Shadow", shadow).Set("_DefaultShadowColor", new Color(0, 0, 0, 0.5f));

            var messageBox = Screen("Message Box", "Message", root).AddComponent<MessageBox>();
            var icon = Ui("Icon", messageBox.transform).AddComponent<Image>();
            var messageText = Label(messageBox.transform, "Message Text", "");
            // OK and Cancel start with no listener; the message box gets the buttons and their
            // labels.
            var ok = AddButton(messageBox.transform, "OK", "Ok", null);
            var cancel = AddButton(messageBox.transform, "Cancel", "Cancel", null);
            messageBox.Set("_OkButton", ok).Set("_CancelButton", cancel).Set("_IconField", icon).Set("_TextField", messageText)
                .Set("_OkTextField", LabelOf(ok)).Set("_CancelTextField", LabelOf(cancel))
                .Set("_InfoSprite", Art("Info Icon")).Set("_WarningSprite", Art("Warning Icon")).Set("_ErrorSprite", Art("Error Icon"));

            // This assignment is what the Register lambda reads when it runs.
            registration = Ui("Registration", root).AddComponent<Registration>();
            var form = Ui("Enrollment Form", registration.transform);
            // A BoxCollider goes on the form object, beside its ScreenTitle.
            form.AddComponent<BoxCollider>();
            form.AddComponent<ScreenTitle>().Title = "Registration Form";
            Label(form.transform, "Form Text", "Fill in the form and sign it.");
            var firstName = AddField(form.transform, "First Name");
            var lastName = AddField(form.transform, "Last Name");
            var nextOfKin = AddField(form.transform, "Next Of Kin");
            // The gender toggles get no help text and no handler. Female is switched on before
            // Male exists, so Female starts selected.
            var female = AddToggle(form.transform, "Female", null, null);
            female.isOn = true;
            var male = AddToggle(form.transform, "Male", null, null);
            var sign = AddButton(form.transform, "Sign", "Sign and turn in", null);
            AddButton(form.transform, "Close Form", "Close", registration.DisableForm);
            // The form starts inactive; only the close button and the Register button's calls on
            // Registration act on it.
            form.SetActive(false);
            registration.Set("_FirstNameField", firstName).Set("_LastNameField", lastName).Set("_NextOfKinField", nextOfKin)
                .Set("_MaleToggle", male).Set("_FemaleToggle", female).Set("_EnrollmentForm", form).Set("_SignAndTurnInButton", sign);

            // Prefabs: asleep under an inactive holder; Instantiate gives active clones.
            var prefabs = new GameObject("Prefabs");
            // The holder is made inactive before any child gets a component. Adding a component
            // under an inactive parent does not run its Awake or OnEnable, so none of these
            // templates runs before it is cloned.
            prefabs.SetActive(false);
            // The level tile is the template cloned for each level button; it gets an Image, an
            // Animator, a highlight Animator, a name label and a border.
            var tile = Ui("Level Tile", prefabs.transform).AddComponent<LevelSelectImage>();
            tile.gameObject.AddComponent<Image>();
            tile.gameObject.AddComponent<Animator>();
            var highlight = Ui("Highlight", tile.transform).AddComponent<Animator>();
            tile.Set("_HighlightImageAnimator", highlight).Set("_LevelNameField", Label(tile.transform, "Level Name", ""))
                .Set("_Border", Ui("Border", tile.transform).AddComponent<Image>());
            var group = Ui("Level Group", prefabs.transform).AddComponent<LevelGroup>();
            // LevelGroup's fields are public and are set directly instead of through Set.
            group._Background = Ui("Group Background", group.transform).AddComponent<Image>();
            group._LevelGrid = Ui("Levels", group.transform).AddComponent<GridLayoutGroup>().transform;
            var separator = Ui("Section Separator", prefabs.transform).AddComponent<SectionSeparator>();
            var description = Ui("Description", separator.transform);
            separator.Set("_DescriptionRoot", description.GetComponent<RectTransform>())
                .Set("_Title", Label(description.transform, "Section Title", "")).Set("_Body", Label(description.transform, "Section Body", ""));
            // The section description starts hidden; the separator only holds it as
            // _DescriptionRoot.
            description.SetActive(false);
            var section = Ui("Progress Section", prefabs.transform).AddComponent<ProgressSection>();
            section.gameObject.AddComponent<Animator>();
            section.gameObject.AddComponent<AudioSource>();
            // Each section template carries its own Animator, AudioSource and check-mark clip, and
            // each clone copies all three.
            section.Set("_Board", Ui("Board", section.transform).AddComponent<Image>())
                .Set("_Title", Label(section.transform, "Title", "")).Set("_Description", Label(section.transform, "Description", ""))
                .Set("_PercentComplete", Label(section.transform, "Percent", "")).Set("_CheckMarkAudioClip", Sound("Check Mark"));
            var start = AddButton(section.transform, "Start Section", "Start Section", null);
            section.Set("_StartButton", start).Set("_StartButtonText", LabelOf(start));
            // A bare Image is the template for one progress bar segment.
            var segment = Ui("Progress Segment", prefabs.transform).AddComponent<Image>();

            // The screens' serialized fields.
            progressBar.Set("_BackgroundBar", Ui("Progress Background", progressBar.transform).AddComponent<Image>())
                .Set("_ProgressBarPrefab", segment);
            // The level select menu's templates are passed as GameObjects, not as their
            // components.
            levelSelect.Set("_Grid", grid).Set("_LevelButtonPrefab", tile.gameObject).Set("_LevelGroupPrefab", group.gameObject)
                .Set("_SectionSeparatorPrefab", separator.gameObject).Set("_ScrollRect", levelSelect.gameObject.AddComponent<ScrollRect>())
                .Set("_LevelBeatSFX", Sound("Level Beat"));
            // The five toggles reach the options screen here, after their listeners were added
            // when they were built.
            optionsScreen.Set("_HelpTextField", helpText).Set("_BackgroundMusicToggle", musicToggle).Set("_TimerFXToggle", timerToggle)
                .Set("_ExplosionFXToggle", explosionToggle).Set("_ShowCurrentsToggle", currentsToggle).Set("_LongTimersToggle", longToggle);
            // The section template is passed as its ProgressSection component.
            sectionProgress.Set("_SectionPrefab", section).Set("_SectionsRoot", sections.GetComponent<RectTransform>())
                .Set("_ShowAudioClip", Sound("Show")).Set("_HideAudioClip", Sound("Hide")).Set("_Title", progressTitle)
                .Set("_MainMenuButton", progressMainMenu).Set("_MainMenuButtonText", LabelOf(progressMainMenu));

            // Every Animator here comes from GetComponent on an object that was given one above; a
            // missing one would be stored as null.
            ui.Set("_MainMenuAnimator", mainMenu.GetComponent<Animator>()).Set("_FaderAnimator", fader.GetComponent<Animator>())
                .Set("_BackgroundAnimator", background.GetComponent<Animator>()).Set("_MainLogoAnimator", logo.GetComponent<Animator>())
                .Set("_GradientAnimator", gradient.GetComponent<Animator>()).Set("_MenuGroupAnimator", menu.GetComponent<Animator>())
                .Set("_CopyrightAnimator", copyright.GetComponent<Animator>()).Set("_EndOfDemoAnimator", endOfDemo.GetComponent<Animator>())
                .Set("_NewGameAnimator", newGame.GetComponent<Animator>()).Set("_ContinueAnimator", continueButton.GetComponent<Animator>())
                .Set("_ExitAnimator", quit.GetComponent<Animator>()).Set("_OptionsAnimator", options.GetComponent<Animator>())
                .Set("_CreditsAnimator", credits.GetComponent<Animator>()).Set("_LevelSelectButtonsRoot", grid.GetComponent<RectTransform>())
                .Set("_HRLadyDialogBox", DialogBox("HR Dialog", "HR", left)).Set("_TeacherDialogBox", DialogBox("Teacher Dialog", "Teacher", left))
                .Set("_FBIGuyDialogBox", DialogBox("Agent Dialog", "Agent", left))
                .Set("_LeftDialogBoxLoc", left).Set("_RightDialogBoxLoc", right).Set("_CenterDialogBoxLoc", center)
                .Set("_MessageBox", messageBox).Set("_TutorialBox", tutorialBox).Set("_WinScreen", winScreen).Set("_WinSection", winSection)
                .Set("_LoseScreen", loseScreen).Set("_SectionProgress", sectionProgress).Set("_ReadyScreen", readyScreen)
                .Set("_ReadyMessage", readyMessage).Set("_ReadyMessageBoss", bossReadyMessage).Set("_PauseMenu", pauseMenu)
                .Set("_LevelSelectMenu", levelSelect).Set("_LevelMenu", levelMenu).Set("_NewGameShadowImage", newGameShadow)
                .Set("_NewGameImage", newGameImage).Set("_OptionScreen", optionsScreen).Set("_CreditScreen", creditScreen)
                .Set("_ReadyMessageBox", bossReadyMessage.GetComponent<RectTransform>())
                .Set("_NewGameShadowSprite", Art("New Game Shadow")).Set("_NewGameSprite", Art("New Game"))
                .Set("_ContinueShadowSprite", Art("Continue Shadow")).Set("_ContinueSprite", Art("Continue"))
                .Set("_DebugSceneNumber", sceneNumber);

            // MetaGame is filled last, once every screen and MainUI field is set. It gets two
            // 32x32 cutter cursors, the text assets, the mixer with four snapshots, and clips of
            // 60 s for menu, end and the two level tracks, and 30 s for the win music.
            meta.Set("_MainCamera", camera).Set("_EndOfLevel", endOfLevel).Set("_MainUI", ui)
                .Set("_CuttersCursors", new[] { Cursor("Cutters 1"), Cursor("Cutters 2") }).Set("_HandCursor", Cursor("Hand"))
                .Set("_CameraManagerAnimRoot", rigAnimator)
                .Set("_LevelsBuildInfoAsset", BuildInfo()).Set("_CurriculumAsset", Curriculum())
                .Set("_ReadyMessagesAsset", TextFile("ReadyMessages.txt")).Set("_DeathMessagesAsset", TextFile("DeathMessages.txt"))
                .Set("_VictoryMessagesAsset", TextFile("VictoryMessages.txt"))
                .Set("_MasterMixer", new AudioMixer("Master")).Set("_DefaultSnapshot", new AudioMixerSnapshot("Default"))
                .Set("_WinSnapshot", new AudioMixerSnapshot("Win")).Set("_MusicMutedSnapshot", new AudioMixerSnapshot("Music Muted"))
                .Set("_InGameSnapshot", new AudioMixerSnapshot("In Game")).Set("_MusicSoundSource", music)
                .Set("_BreathingSoundSource", breathing).Set("_MainMenuMusic", Sound("Menu Music", 60))
                .Set("_WinMusic", Sound("Win Music", 30)).Set("_EndOfGameMusic", Sound("End Music", 60))
                .Set("_LevelMusicTracks", new[] { Sound("Level Track 1", 60), Sound("Level Track 2", 60) });
        }

        /// <summary>The build list of the level scenes (indices 1..), each with a blank board picture.</summary>
        static LevelsBuildInfo BuildInfo()
        {
            // Levels are numbered from 1: the first scene in Scenes.Levels gets SceneBuildIndex 1,
            // the second 2, and each gets a sprite named after its scene plus " Board".
            return new LevelsBuildInfo
            {
                name = "LevelsBuildInfo",
                Levels = Scenes.Levels.Select((scene, i) => new LevelsBuildInfo.Level
                {
                    SceneName = scene, SceneBuildIndex = i + 1, BoardSprite = Art(scene + " Board")
                }).ToArray()
            };
        }

        /// <summary>Two sections: a tutorial group and a group of two bombs; then one bomb.</summary>
        static Curriculum Curriculum()
        {
            // Only the first group is marked as a tutorial. Each group names only its first scene.
            return new Curriculum
            {
                name = "Curriculum",
                Sections = new[]
                {
                    new Curriculum.SectionInfo
                    {
                        // Each section has its own board sprite, shown by its title, with its
                        // groups listed in play order.
                        SectionBoard = Art("Training Board"), SectionTitle = "Basic Training",
                        SectionDescription = "Wires, switches and your first bombs.",
                        Groups = new[]
                        {
                            new Curriculum.SectionInfo.GroupInfo { FirstSceneName = Scenes.WiresIntro, SectionBorderColor = Color.green, IsTutorial = true },
                            new Curriculum.SectionInfo.GroupInfo { FirstSceneName = Scenes.FirstBombWithAndGates, SectionBorderColor = Color.yellow }
                        }
                    },
                    new Curriculum.SectionInfo
                    {
                        SectionBoard = Art("Field Board"), SectionTitle = "Field Work",
                        SectionDescription = "A clock bomb with wires to cut.",
                        Groups = new[] { new Curriculum.SectionInfo.GroupInfo { FirstSceneName = Scenes.ClockBomb } }
                    }
                }
            };
        }

        /// <summary>
        /// A ready box is a non-opaque screen with a ReadyMessage, a text label and a Ready button
        /// with no listener.
        /// </summary>
        static ReadyMessage ReadyBox(string name, string title, Transform parent)
        {
            var box = Screen(name, title, parent).AddComponent<ReadyMessage>();
            var text = Label(box.transform, "Ready Text", "");
            return box.Set("_ReadyMessageText", text).Set("_OkButton", AddButton(box.transform, "Ready", "Ready!", null));
        }

        /// <summary>
        /// A dialog box is built without a screen Animator: a CanvasGroup, a title, a text and a
        /// Skip button.
        /// </summary>
        static DialogBox DialogBox(string name, string title, Transform parent)
        {
            var go = Ui(name, parent);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<ScreenTitle>().Title = title;
            var text = Label(go.transform, "Dialog Text", "");
            var skip = AddButton(go.transform, name + " Skip", "Skip", null);
            // The object is made inactive before DialogBox is added, so the DialogBox's Awake
            // waits until the box is first switched on.
            go.SetActive(false);
            return go.AddComponent<DialogBox>().Set("_Text", text).Set("_SkipButton", skip).Set("_SkipText", LabelOf(skip));
        }

        // ---- UI objects, as the scene's prefab pieces ----

        static GameObject Ui(string name, Transform parent)
        {
            // The RectTransform is added before parenting, so SetParent works on it. Passing false
            // keeps its local position, rotation and scale as they are, and a null parent leaves
            // the object at the scene root.
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Child makes an object with a plain Transform under the parent and returns the one
        /// component added to it.
        /// </summary>
        static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>A screen: an Animator whose "Visible" shows it, and the title that the console prints; an opaque one hides what is behind it.</summary>
        static GameObject Screen(string name, string title, Transform parent, bool opaque = false)
        {
            // Every screen gets an Animator and a ScreenTitle; Opaque is false unless the caller
            // asks for it.
            var go = Ui(name, parent);
            go.AddComponent<Animator>();
            var screen = go.AddComponent<ScreenTitle>();
            screen.Title = title;
            screen.Opaque = opaque;
            return go;
        }

        /// <summary>
        /// A label is its own object with a Text under the parent, with the given text already set.
        /// </summary>
        static Text Label(Transform parent, string name, string text)
        {
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// The search includes inactive children and starts with the object itself. For a button,
        /// the first Text found is its "Label" child, since the button object itself only has an
        /// Image. First throws if no Text exists.
        /// </summary>
        static Text LabelOf(Component selectable)
        {
            return selectable.GetComponentsInChildren<Text>(true).First();
        }

        /// <summary>
        /// Each button gets its own AudioSource and three newly made half-second clips for hover,
        /// unhover and click. A null onClick leaves the button with no listener, for screens that
        /// hold and wire the button themselves.
        /// </summary>
        static Button AddButton(Transform parent, string name, string label, UnityAction onClick)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            go.AddComponent<AudioSource>();
            var sounds = go.AddComponent<ButtonSounds>();
            sounds.OnHoverSound = Sound("Hover");
            sounds.OffHoverSound = Sound("Unhover");
            sounds.ClickSound = Sound("Click");
            Label(go.transform, "Label", label);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>A toggle with its label and help text; a change calls the handler with the toggle, as the scene wires it.</summary>
        static Toggle AddToggle(Transform parent, string name, string help, Action<Toggle> onChanged)
        {
            // The toggle's label shows its object name. The listener ignores the new bool and
            // passes the toggle itself, so the handler reads its state.
            var go = Ui(name, parent);
            var toggle = go.AddComponent<Toggle>();
            Label(go.transform, "Label", name);
            if (help != null) go.AddComponent<OptionButton>().Set("_HelpText", help);
            if (onChanged != null) toggle.onValueChanged.AddListener(_ => onChanged(toggle));
            return toggle;
        }

        /// <summary>
        /// An input field is an object with an Image and an InputField and nothing else.
        /// </summary>
        static InputField AddField(Transform parent, string name)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<InputField>();
        }

        // ---- placeholder assets ----

        static Sprite Art(string name)
        {
            // The sprite only has its name set.
            return new Sprite { name = name };
        }

        static Texture2D Cursor(string name)
        {
            // A 32x32 texture with only its name set.
            return new Texture2D(32, 32) { name = name };
        }

        /// <summary>A silent clip of this length.</summary>
        internal static AudioClip Sound(string name, float seconds = 0.5f)
        {
            // The sample count is 22050 times the seconds, cut to a whole number: the default 0.5
            // s gives 11025 samples, and 60 s gives 1323000. The clip is mono at 22050 Hz and not
            // streamed.
            return AudioClip.Create(name, (int)(22050 * seconds), 1, 22050, false);
        }

        /// <summary>A text file shipped in src/, copied beside the program (and the tests) by Example.csproj.</summary>
        static TextAsset TextFile(string file)
        {
            // The file is read from the program's base directory, and the asset takes the file
            // name without its extension, so Credits.txt becomes "Credits". A missing file throws.
            return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file))) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }
}
