/*
 * Runs the game-flow controller that stays loaded in its own scene while level scenes are added
 * and removed around it. Awake builds the level list from the build info and curriculum assets and
 * restores saved progress and options. Start then either shows the main menu or, when a level
 * scene was opened directly, runs that level at once. Menu actions start coroutines that fade the
 * UI, load a level additively and find the level's IGameScript by tag. They hand that script a
 * callback that records the win or loss, moves the furthest level forward and saves. The current
 * and furthest level iterators, the pause and loading flags and one shared music AudioSource are
 * the state these coroutines read and change in turn.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.UI;

/// <summary>
/// Other code in this class reaches the single instance through MetaGame.Instance, as
/// PlayLoadedLevelCr does.
/// </summary>
public class MetaGame : MonoBehaviourSingleton<MetaGame> {

  #region Static

  public class SceneAndIndex {
    string Name;
    int Index;
  }

  /// <summary>
  /// Name of the scene that holds this object; every other loaded scene counts as a level scene and
  /// is unloaded on a level change.
  /// </summary>
  public const string SceneName = "MetaGame";


  /// <summary>
  /// Loads the controller scene additively only when no loaded scene has this name, so a level
  /// opened on its own still gets the menus, music and save logic.
  /// </summary>
  public static void EnsureLoaded() {
    bool loaded = Enumerable.Range(0, SceneManager.sceneCount).Any(i =>
        SceneManager.GetSceneAt(i).name == SceneName);
    if (!loaded) {
      SceneManager.LoadScene(SceneName, LoadSceneMode.Additive);
    }
  }

  #endregion

  #region Scenes
  /// <summary>
  /// Asks for every level scene to be unloaded first and then starts the additive async load, so
  /// only the new level and this scene remain; PlayLevelCr yields the returned operation.
  /// </summary>
  public AsyncOperation LoadLevel(LevelInfo level) {
    UnloadNonPersistentScenes();

    return SceneManager.LoadSceneAsync(level.SceneBuildIndex, LoadSceneMode.Additive);
  }

  void UnloadNonPersistentScenes() {
    // Walks backwards over the loaded scenes and keeps this one; the others are unloaded
    // asynchronously, so they may still be present when this returns.
    for (int i = SceneManager.sceneCount - 1; i >= 0; i--) {
      string name = SceneManager.GetSceneAt(i).name;
      if (name != SceneName) {
        SceneManager.UnloadSceneAsync(name);
      }
    }
  }
  #endregion  

  #region Player Info
  [Header("Player")]
  [SerializeField] string _PlayerFirstName = "FirstName";

  public string PlayerFirstName {
    get { return _PlayerFirstName; }
    set { _PlayerFirstName = value; }
  }

  [SerializeField] string _PlayerLastName = "LastName";

  public string PlayerLastName {
    get { return _PlayerLastName; }
    set { _PlayerLastName = value; }
  }

  [SerializeField] string _PlayerNextOfKin = "NextOfKin";

  public string PlayerNextOfKin {
    get { return _PlayerNextOfKin; }
    set { _PlayerNextOfKin = value; }
  }

  public enum Gender {
    Female,
    Male
  };

  [SerializeField] Gender _PlayerGender;

  public Gender PlayerGender {
    get { return _PlayerGender; }
    set { _PlayerGender = value; }
  }
  #endregion
  
  /// <summary>
  /// Toggled only by F12 in the editor; while it is true the music helpers leave the mixer
  /// snapshots unchanged.
  /// </summary>
  public bool CaptureMode { get; private set; }

  /// <summary>
  /// The stored flag is combined with the pause state, so reading gives false while paused even
  /// after true was assigned.
  /// </summary>
  bool _PlayerCanInteract = false;
  public bool PlayerCanInteract {
    get { return _PlayerCanInteract && !IsPaused; }
    set { _PlayerCanInteract = value; }
  }

  /// <summary>
  /// Set once in Awake and only readable from outside.
  /// </summary>
  bool _IsTesting;
  public bool IsTesting {
    get { return _IsTesting; }
  }

  /// <summary>
  /// Real time at which the cutters cursor animation began; zero means no animation, and Update
  /// animates only while it is above zero.
  /// </summary>
  float _CuttersAnimStartTime = 0f;

  #region Camera

  [SerializeField] Camera _MainCamera;

  /// <summary>
  /// Z value written to the main camera's local position after each level load, so every level
  /// starts at the same depth.
  /// </summary>
  [SerializeField] float _CameraInitialZ = -0.8f;

  #endregion

  #region UI
  [SerializeField] CanvasGroup _EndOfLevel;
  [SerializeField] MainUI _MainUI;

  #region Cutter Cursor
  [Header("Cutter Cursor")]
  [SerializeField] Texture2D[] _CuttersCursors;
  /// <summary>
  /// Cursor hot spot in pixels, also used for the hand cursor.
  /// </summary>
  [SerializeField] Vector2 _CuttersHotSpot = new Vector2(32, 16);
  /// <summary>
  /// Full animation cycles per second.
  /// </summary>
  [SerializeField] float _CuttersAnimSpeed = 3f;
  [SerializeField] Texture2D _HandCursor;
  #endregion

  #endregion
  #region Levels
  [SerializeField] Animator _CameraManagerAnimRoot;


  public LevelInfo CurrentLevel {
    get { return this.Levels[_CurrentLevelIndex]; }
  }

  public LevelsSection CurrentSection {
    get { return _CurrentLevelIndex.CurrentSection; }
  }

  Levels _Levels;
  Levels.Iterator _CurrentLevelIndex;

  Levels.Iterator _FurthestLevelIndex;
  public Levels.Iterator FurthestLevelIndex {
    get { return _FurthestLevelIndex; }
  }
    
  public Levels.Iterator NextLevelIndex {
    get {
      var level = FurthestLevelIndex;
      // The furthest level is the next one until it is defused; after the last level the index
      // wraps back to the start.
      return (!level.CurrentLevel.Stats.Defused || level.MoveNext()) ? level : Levels.GetIterator();
    }
  }

  /// <summary>
  /// True only when every level is defused; LINQ All on an empty list also gives true.
  /// </summary>
  public bool GameFinished {
    get {
        return Levels.AllLevels().All(lvl => lvl.Stats.Defused);
    }
  }

  public Levels Levels {
    get { return _Levels; }
  }

  IGameScript _CurrentLevelScript;

  public IGameScript CurrentLevelScript {
    get { return _CurrentLevelScript; }
  }

  #endregion

  
  public bool IsNewGame {
      get {
          return _CurrentLevelIndex == _Levels.First;
      }
  }

  public bool IsPaused {
    get;
    private set;
  }

  /// <summary>
  /// Heartbeat setting read from the first circuit found when pausing and written back to every
  /// circuit on unpause.
  /// </summary>
  bool _SavedHeartbeat;

  #region Assets
  [Header("Assets")]
  [SerializeField]
  LevelsBuildInfo _LevelsBuildInfoAsset;

  [SerializeField]
  TextAsset _ReadyMessagesAsset;
  [SerializeField]
  TextAsset _DeathMessagesAsset;
  [SerializeField]
  TextAsset _VictoryMessagesAsset;

  [SerializeField]
  Curriculum _CurriculumAsset;
  #endregion

  #region Sounds
  [Header("Sounds")]
  [SerializeField]
  AudioMixer _MasterMixer;
  [SerializeField]
  AudioMixerSnapshot _DefaultSnapshot;
  [SerializeField]
  AudioMixerSnapshot _WinSnapshot;
  [SerializeField]
  AudioMixerSnapshot _MusicMutedSnapshot;
  [SerializeField]
  AudioMixerSnapshot _InGameSnapshot;
  [SerializeField]
  AudioSource _MusicSoundSource;
  [SerializeField]
  AudioSource _BreathingSoundSource;
  [SerializeField]
  AudioClip _MainMenuMusic;
  [SerializeField]
  AudioClip _WinMusic;
  [SerializeField]
  AudioClip _EndOfGameMusic;
  [SerializeField]
  AudioClip[] _LevelMusicTracks;
  #endregion

  #region Persistent Data
  /// <summary>
  /// PlayerPrefs key under which the furthest level position is stored as JSON.
  /// </summary>
  const string _furthestLevelKey = "FurthestLevel";
  #endregion

  Options _Options;
  public bool BackgroundMusic {
    get { return _Options.BackgroundMusic; }
    set { _Options.BackgroundMusic = value; }
  }
  public bool TimerFX {
    get { return _Options.TimerFX; }
    set { _Options.TimerFX = value; }
  }
  public bool ExplosionFX {
    get { return _Options.ExplosionFX; }
    set { _Options.ExplosionFX = value; }
  }
  public bool ShowCurrents {
    get { return _Options.ShowCurrents; }
    set { _Options.ShowCurrents = value; }
  }
  public bool LongTimers {
    get { return _Options.LongTimers; }
    set { _Options.LongTimers = value; }
  }

  /// <summary>
  /// Pools of unused messages, one per kind; each is filled from its text asset when empty and
  /// loses one random line per request.
  /// </summary>
  List<string> _ReadyMessages;
  List<string> _DeathMessages;
  List<string> _VictoryMessages;

  /// <summary>
  /// Level tracks in random order; _CurrentLevelMusicTrack is the position that PlayNextLevelCr
  /// advances and wraps back to zero.
  /// </summary>
  List<AudioClip> _LevelMusicTracksShuffled;
  int _CurrentLevelMusicTrack;

  /// <summary>
  /// JSON-serializable copy of a Levels.Iterator position, written by SaveFurthestLevelIndex and
  /// read by LoadFurthestLevelIndex.
  /// </summary>
  [Serializable]
  public class SaveLevelIndex {
    public int Section;
    public int Group;
    public int Level;
  }

  void Awake() {
    // Testing mode means the game did not start from this scene alone: either another scene is
    // already loaded or the first scene is a different one, as when a level is played directly in
    // the editor.
    _IsTesting = (SceneManager.sceneCount > 1)
               || (SceneManager.GetSceneAt(0).name != SceneName);

    _MainUI.gameObject.SetActive(true);

    // The level list must exist before the furthest index is loaded, because that iterator is
    // built over it.
    _Levels = Levels.CreateFromBuildInfo(_LevelsBuildInfoAsset, _CurriculumAsset);

    _Levels.LoadPersistentData();

    LoadFurthestLevelIndex();

    _Options = Options.Load();

    // Option changes take effect at once: music starts or stops on the shared source, and below
    // every Trace in the loaded scenes gets the new current display.
    _Options.OnBackgroundMusicChanged += () => {
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      } else {
        _MusicSoundSource.Stop();
      }
    };

    _Options.OnShowCurrentChanged += () => {
      foreach (var trace in FindObjectsOfType<Trace>()) {
        trace.ShowCurrent = _Options.ShowCurrents;
      }
    };


    _ReadyMessages = new List<string>();
    _DeathMessages = new List<string>();
    _VictoryMessages = new List<string>();

    // Play starts from the furthest saved level unless a menu action picks another.
    _CurrentLevelIndex = _FurthestLevelIndex;

    // Builds a random order by inserting each further track at a random position. Int Random.Range
    // excludes its upper bound, so no track is ever inserted after the last element and the first
    // serialized track always ends up last. Example with A, B, C: [A], then B at 0 gives [B, A],
    // then C at 0 or 1 gives [C, B, A] or [B, C, A]. At least one track must be assigned, or
    // reading element 0 throws.
    _LevelMusicTracksShuffled = new List<AudioClip>();
    _LevelMusicTracksShuffled.Add(_LevelMusicTracks[0]);
    for (int i = 1; i < _LevelMusicTracks.Length; i++) {
      _LevelMusicTracksShuffled.Insert(
          UnityEngine.Random.Range(0, _LevelMusicTracksShuffled.Count),
          _LevelMusicTracks[i]);
    }
  }

  void Start() {
    // In testing the level scene is already loaded, so the menus are hidden and the level's script
    // is found and started without loading anything.
    if (_IsTesting) {
      _MainUI.MainMenuDisappear();
      _MainUI.BackgroundDisappear();
      SetCurrentLevelScript();

      StartCoroutine(PlayLoadedLevelCr());
    }
    else {
      // A normal start shows the main menu with looping menu music, which plays only if the option
      // allows it.
      _MainUI.MainMenuAppear();


      _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    }
  }

  void Update() {

    // Escape toggles pause during play and asks to quit while the main menu is showing.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (!_MainUI.MainMenuActive) {
        if (!IsPaused) {
          PauseGame();
        } else {
          UnpauseGame();
        }
      } else {
        StartQuitGame();
      }
    }


    // Frame choice example: speed 3 and 4 frames with 0.5 s elapsed gives 1.5, which wraps to 0.5,
    // and floor(0.5 * 4) selects frame 2. Real time is used, so time scale changes do not affect
    // the animation. With a single frame the static cursor set by DisplayCuttersCursor stays.
    if (_CuttersAnimStartTime > 0) {
      float elapsedTime = Time.realtimeSinceStartup - _CuttersAnimStartTime;

      if (_CuttersCursors.Length > 1) {
        float animT = Mathf.Repeat(elapsedTime * _CuttersAnimSpeed, 1f);
        Texture2D frame = _CuttersCursors[Mathf.FloorToInt(animT * _CuttersCursors.Length)];
        Cursor.SetCursor(frame, _CuttersHotSpot, CursorMode.Auto);
      }
    }

    // Developer keys only run inside the editor.
    if (Application.isEditor) {
      // F12 toggles capture mode; turning it on moves the mixer to the default snapshot over half
      // a second.
      if (Input.GetKeyDown(KeyCode.F12)) {
        CaptureMode = !CaptureMode;
        if (CaptureMode) {
          _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { _DefaultSnapshot }, new float[] { 1f }, 0.5f);
        }
      }

      // F3 marks the current level completed and advances to the next one.
      if (Input.GetKeyDown(KeyCode.F3)) {
          CurrentLevel.Stats.CurrentAccess = PersistentLevelInfo.Access.Completed;
        PlayNextLevel();
      }

      // F5 clears the stats of every level, returns both indices to the first level and saves.
      if (Input.GetKeyDown(KeyCode.F5)) {
        // Mark all as not defused
        Levels.AllLevels().ForEach(lvl => lvl.Stats.Reset());

        _FurthestLevelIndex = _Levels.First;
        _CurrentLevelIndex = _Levels.First; 

        Levels.SavePersistentData();
        SaveFurthestLevelIndex();
      }

      // F6 marks every level of the first section completed. After the loops each counter equals
      // its count, so decrementing gives the last group and level visited. Example: 3 groups with
      // 4 levels in the last one gives s=1, g=3, l=4, which becomes 0, 2, 3. That level is then
      // reset so it is the furthest unfinished one, and the current index moves one past it.
      if (Input.GetKeyDown(KeyCode.F6)) {
        // Mark all as not defused
        Levels.AllLevels().ForEach(lvl => lvl.Stats.Reset());

        int s = 0, g = 0, l = 0;

        for (s = 0; s < 1; ++s) {
          var section = _Levels.Sections[s];
          for (g = 0; g < section.Groups.Count; ++g) {
            var group = section.Groups[g];
            for (l = 0; l < group.Levels.Count; ++l) {
                group.Levels[l].Stats.CurrentAccess = PersistentLevelInfo.Access.Completed;
            }
          }
        }
        --s; --g; --l;

        _FurthestLevelIndex = new Levels.Iterator(_Levels, s, g, l);

        _FurthestLevelIndex.CurrentLevel.Stats.Reset();
        _CurrentLevelIndex = _FurthestLevelIndex;
        _CurrentLevelIndex.MoveNext();

        Levels.SavePersistentData();
        SaveFurthestLevelIndex();
      }

      // F7 does the same over all sections, which leaves the very last level reset as the
      // furthest.
      if (Input.GetKeyDown(KeyCode.F7)) {
        // Mark all as not defused
        Levels.AllLevels().ForEach(lvl => lvl.Stats.Reset());

        int s = 0, g = 0, l = 0;

        for (s = 0; s < Levels.Sections.Count; ++s) {
          var section = _Levels.Sections[s];
          for (g = 0; g < section.Groups.Count; ++g) {
            var group = section.Groups[g];
            for (l = 0; l < group.Levels.Count; ++l) {
                group.Levels[l].Stats.CurrentAccess = PersistentLevelInfo.Access.Completed;
            }
          }
        }
        --s; --g; --l;

        _FurthestLevelIndex = new Levels.Iterator(_Levels, s, g, l);

        _FurthestLevelIndex.CurrentLevel.Stats.Reset();
        _CurrentLevelIndex = _FurthestLevelIndex;
        _CurrentLevelIndex.MoveNext();

        Levels.SavePersistentData();
        SaveFurthestLevelIndex();
      }


      // F11, F10 and F9 fire the camera pan triggers on the animator; F8 flips the currents
      // option.
      if (Input.GetKeyDown(KeyCode.F11)) {
        _CameraManagerAnimRoot.SetTrigger("Pan1");
      }

      if (Input.GetKeyDown(KeyCode.F10)) {
        _CameraManagerAnimRoot.SetTrigger("Pan2");
      }

      if (Input.GetKeyDown(KeyCode.F9)) {
        _CameraManagerAnimRoot.SetTrigger("Pan3");
      }


      if (Input.GetKeyDown(KeyCode.F8)) {
        _Options.ShowCurrents = !_Options.ShowCurrents;
      }
    }
  }

  #region Cutters Cursor
  /// <summary>
  /// Shows the first cutters frame and starts the animation clock only if it is not already
  /// running, so repeated calls do not restart the cycle; does nothing when no frames are assigned.
  /// </summary>
  public void DisplayCuttersCursor() {
    if (_CuttersCursors.Length > 0) {
      if (_CuttersAnimStartTime == 0f) {
          _CuttersAnimStartTime = Time.realtimeSinceStartup;
      }
      Cursor.SetCursor(_CuttersCursors[0], _CuttersHotSpot, CursorMode.Auto);
    }
  }

  /// <summary>
  /// Stops the animation and restores the default cursor; with no frames assigned the cursor is
  /// left as it is.
  /// </summary>
  public void StopDisplayCuttersCursor() {
    if (_CuttersCursors.Length > 0) {
      _CuttersAnimStartTime = 0f;
      Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
  }
  #endregion

  #region Button Cursor
  public void DisplayButtonCursor() {
    Cursor.SetCursor(_HandCursor, _CuttersHotSpot, CursorMode.Auto);
  }

  public void StopDisplayButtonCursor() {
    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
  }
  #endregion


  public void StartNewGame() {
    NewGame();
  }

  public void Continue() {
      StartCoroutine(ContinueCr());
  }

  /// <summary>
  /// Once the fader is up, a defused furthest level is skipped past. From the first level a new
  /// game starts. If every level is defused, progress is shown with the section count. Otherwise
  /// progress is shown for the continued level's section.
  /// </summary>
  IEnumerator ContinueCr() {
      yield return _MainUI.FaderAppear();

      Levels.Iterator level = FurthestLevelIndex;
      if (level.CurrentLevel.Stats.Defused) {
          level.MoveNext();
      }
      _CurrentLevelIndex = level;


      Debug.Log("Level: "+level.ToString());
      if (level.IsFirst) {
          yield return NewGame();
      }
      else if (GameFinished) {
          yield return _MainUI.SectionProgressAppear(_Levels.Sections.Count);
      }
      else {
          yield return _MainUI.SectionProgressAppear(level.Section);
      }
  }

  public Coroutine NewGame() {
    return StartCoroutine(NewGameCr());
  }

  /// <summary>
  /// Waits for the player to confirm, then wipes saved level progress, resets and saves the
  /// furthest index, and loads the first level.
  /// </summary>
  IEnumerator NewGameCr() {
      yield return _MainUI.AcknowledgeNewGame();

      _Levels.ResetPersistentData();
      _FurthestLevelIndex = _Levels.First;
      SaveFurthestLevelIndex();

      yield return StartCoroutine(PlayLevelCr(_Levels.First));
  }

  public void ReplayLevel() {
    StartCoroutine(ReplayLevelCr());
  }

  /// <summary>
  /// Hides every result and progress screen and unpauses before reloading the same level index.
  /// </summary>
  IEnumerator ReplayLevelCr() {
    _MainUI.HideWinScreen();
    _MainUI.HideWinSection();
    _MainUI.HideLoseScreen();
    _MainUI.SectionProgressDisappear();
    UnpauseGame();

    yield return PlayCurrentLevelCr();
  }

  public void PlayNextLevel() {
    StartCoroutine(PlayNextLevelCr());
  }

  /// <summary>
  /// When the current index cannot advance, the end screen is shown. Otherwise the playlist
  /// position moves on and wraps at the list length (with 3 tracks: 0, 1, 2, 0), and the new
  /// current level is played.
  /// </summary>
  IEnumerator PlayNextLevelCr() {
    if (!_CurrentLevelIndex.MoveNext()) {
      yield return DisplayEndOfDemo();
    } else {
        _CurrentLevelMusicTrack++;
        if (_CurrentLevelMusicTrack >= _LevelMusicTracksShuffled.Count) {
            _CurrentLevelMusicTrack = 0;
        }
      PlayCurrentLevel();
    }
  }


  public void StartCurrentLevel() {
    PlayCurrentLevel();
  }

  public Coroutine PlayCurrentLevel() {
    return StartCoroutine(PlayCurrentLevelCr());
  }

  IEnumerator PlayCurrentLevelCr() {
    yield return _MainUI.FaderAppear();

    yield return PlayLevel(_CurrentLevelIndex);
  }

  public Coroutine PlayLevel(Levels.Iterator levelIndex) {
    return StartCoroutine(PlayLevelCr(levelIndex));
  }

  bool _IsLoading;

  /// <summary>
  /// Only one load runs at a time; a request that arrives during a load logs a warning and returns
  /// without changing the current index. The flag is cleared in finally, so a load that ends early
  /// does not block later ones.
  /// </summary>
  IEnumerator PlayLevelCr(Levels.Iterator levelIndex) {
    if (_IsLoading) {
      UnityEngine.Debug.LogWarning("Already loading a level");
    } else {
      _IsLoading = true;
      try {
        _CurrentLevelIndex = levelIndex;
        LevelInfo levelInfo = _Levels[_CurrentLevelIndex];
        AsyncOperation loadSceneAsync = LoadLevel(levelInfo);
        yield return loadSceneAsync;

        var camPos = _MainCamera.transform.localPosition;
        camPos.z = _CameraInitialZ;
        _MainCamera.transform.localPosition = camPos;

        // Makes the level the active scene, relying on this scene staying at index 0 and the new
        // level being the only other scene, at index 1.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));

        // The level's script is found by tag after the load; StartGameScript later does nothing if
        // none was found.
        SetCurrentLevelScript();
        
        _MainUI.SetSceneNumber(levelInfo.SceneName);

        yield return StartCoroutine(PlayLoadedLevelCr());
      } finally {
        _IsLoading = false;
      }
    }
  }

  IEnumerator PlayLoadedLevelCr() {

    // Records whether the main menu was up before every menu is hidden, because the previous
    // level's music is kept only when coming from another level, not from the menu.
    bool isOnMainMenu = _MainUI.MainMenuActive;

    CameraManager.Instance.Blur(true);
    _MainUI.LevelSelectMenuDisappear();
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideWinSection();
    _MainUI.HideLoseScreen();
    _MainUI.HideReadyScreen();
    _MainUI.SectionProgressDisappear();

    yield return new WaitForSeconds(0.25f);
    
    // The ready script is told whether this is the last level of its section; the level menu shows
    // fast forward as the script asks.
    yield return _CurrentLevelScript.RunReadyScript(_CurrentLevelIndex.IsLastInSection);
    _MainUI.LevelMenuAppear(MetaGame.Instance.CurrentLevelScript.DisplayFastForward);
    
    if (!_CurrentLevelScript.KeepMusicFromPreviousLevel || isOnMainMenu) {
      SwitchToCurrentLevelTrack();
    }
    CameraManager.Instance.Blur(false);

    // Applies the currents option to the traces of the newly loaded level.
    if (_Options.ShowCurrents) {
      foreach (Trace t in FindObjectsOfType<Trace>()) {
        t.ShowCurrent = true;
      }
    }

    yield return new WaitForSeconds(0.5f);

    StartGameScript();
  }

  /// <summary>
  /// Clears the previous script first, so a level without a tagged GameScript object leaves it
  /// null; returns whether a script was found.
  /// </summary>
  bool SetCurrentLevelScript() {
    _CurrentLevelScript = null;
    GameObject gameScriptGameObject = GameObject.FindGameObjectWithTag("GameScript");
    if (gameScriptGameObject != null) {
      _CurrentLevelScript = gameScriptGameObject.GetComponent<IGameScript>();
    }
    return (_CurrentLevelScript != null);
  }

  /// <summary>
  /// Counts an attempt and runs the level script with a callback that the script calls when the
  /// level ends.
  /// </summary>
  void StartGameScript() {

    if (_CurrentLevelScript != null) {
      IsPaused = false;

      LevelInfo currentLevel = _Levels[_CurrentLevelIndex];
      currentLevel.Stats.TotalAttempts++;

      UnityEngine.Debug.Log("Starting game script "+_CurrentLevelScript.GetType());
      _CurrentLevelScript.RunScript((WinLoseState winLose) => {

        LogLevelCompleteAnalytics(currentLevel, winLose);

        // The level counts as last in its section only if the next level is not already defused.
        // Replaying the end of a section after later levels were beaten therefore gives no
        // celebration.
        bool isLast = _CurrentLevelIndex.IsLastInSection;
        var check = _CurrentLevelIndex;
        if (check.MoveNext() && check.CurrentLevel.Stats.Defused) {
          isLast = false;
        }

        bool isWin = (winLose == WinLoseState.Win);
        if (isWin) {
          // A win is Aced when the level had no deaths yet or was already Aced, otherwise
          // Completed. Example: two deaths with Completed access gives Completed again, and an
          // Aced level stays Aced.
          if (currentLevel.Stats.TotalDeaths > 0 && currentLevel.Stats.CurrentAccess != PersistentLevelInfo.Access.Aced) {
              currentLevel.Stats.CurrentAccess = PersistentLevelInfo.Access.Completed;
          } else {
              currentLevel.Stats.CurrentAccess = PersistentLevelInfo.Access.Aced;
          }

          // The furthest index only moves forward.
          if (_CurrentLevelIndex.GreaterEqual(_FurthestLevelIndex)) {
            _FurthestLevelIndex = _CurrentLevelIndex;
          }

          currentLevel.Stats.Rewarded = true;
          if (isLast) {
            CameraManager.Instance.PlayCelebration();
          }
        } else {
          currentLevel.Stats.TotalDeaths++;
        }

        // The post script runs before the save, and progress is saved after every win or loss.
        _CurrentLevelScript.RunPostScript(isWin, isLast);

        _Levels.SavePersistentData();
        SaveFurthestLevelIndex();
      });

    }
  }

  public void GoToMainMenu() {
    StartCoroutine(GoToMainMenuCr());
  }

  /// <summary>
  /// Hides the level UI and starts the menu music fade, then waits for the background to cover the
  /// level. Only after that are the result screens hidden and the level scenes unloaded, before the
  /// menu appears.
  /// </summary>
  IEnumerator GoToMainMenuCr() {
    _MainUI.LevelSelectMenuDisappear();
    _MainUI.EndOfDemoDisappear();
    _MainUI.LevelMenuDisappear();
    _MainUI.TutorialBox.Hide();
    _MainUI.MessageBox.Hide();
    _MainUI.OptionsMenuDisappear();
    _MainUI.CreditsScreenDisappear();
    _MainUI.SectionProgressDisappear();
    SwitchToMainMenuMusic();

    yield return _MainUI.BackgroundAppear();

    _MainUI.PauseMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideWinSection();
    _MainUI.HideLoseScreen();

    yield return new WaitForSeconds(0.25f);

    UnloadNonPersistentScenes();

    yield return _MainUI.MainMenuAppear();
  }

  public void PauseGame() {
      StartCoroutine(PauseGameCr());
  }

  public void UnpauseGame() {
    StartCoroutine(UnpauseGameCr());
  }

  public void GoToLevelSelection() {
    StartCoroutine(GoToLevelSelectionCr());
  }

  IEnumerator GoToLevelSelectionCr() {
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();

    yield return new WaitForSeconds(0.25f);

    _MainUI.LevelSelectMenuAppear();
  }

  public void GoToNextSection() {
      StartCoroutine(GoToNextSectionCr());
  }

  /// <summary>
  /// Marks the current section complete on the progress screen and moves the current index forward.
  /// With no next level the progress display ends; otherwise, after 2.5 s, the new level's section
  /// is marked current.
  /// </summary>
  IEnumerator GoToNextSectionCr() {
      _MainUI.EndOfDemoDisappear();
      _MainUI.LevelMenuDisappear();
      _MainUI.TutorialBox.Hide();
      _MainUI.MessageBox.Hide();

      yield return new WaitForSeconds(0.25f);

      yield return _MainUI.SectionProgressAppear(_CurrentLevelIndex.Section);

      yield return new WaitForSeconds(0.5f);

      yield return _MainUI.SectionProgressUpdateSection(_CurrentLevelIndex.Section,
                                                        ProgressSection.State.Completed);

      if (!_CurrentLevelIndex.MoveNext()) {
          yield return _MainUI.SectionProgressEnd();
      }
      else {
          yield return new WaitForSeconds(2.5f);
          yield return _MainUI.SectionProgressUpdateSection(_CurrentLevelIndex.Section,
                                                            ProgressSection.State.Current);
      }
  }

  public void GoToOptionsMenu() {
    StartCoroutine(GoToOptionsMenuCr());
  }

  IEnumerator GoToOptionsMenuCr() {
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();

    yield return new WaitForSeconds(0.25f);

    _MainUI.OptionsMenuAppear();
  }

  public void GoToCreditsScreen() {
    StartCoroutine(GoToCreditsScreenCr());
  }

  IEnumerator GoToCreditsScreenCr() {

    _MainUI.LevelMenuDisappear();
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideWinSection();
    _MainUI.HideLoseScreen();
    _MainUI.HideReadyScreen();
    _MainUI.SectionProgressDisappear();
    _MainUI.EndOfDemoDisappear();

    yield return new WaitForSeconds(0.25f);

    _MainUI.CreditsScreenAppear();
  }

  /// <summary>
  /// Acts only when not already paused. The heartbeat state is read from one circuit before every
  /// circuit is switched off.
  /// </summary>
  IEnumerator PauseGameCr() {
    if (!IsPaused) {
      IsPaused = true;

      var firstCircuit = FindObjectOfType<Circuit>();
      if (firstCircuit != null) {
        _SavedHeartbeat = firstCircuit.Heartbeats;
      }

      FindObjectsOfType<Circuit>().ForEach(circuit => {
        circuit.Heartbeats = false;
      });

      yield return _MainUI.PauseMenuAppear();
    }
  }

  IEnumerator UnpauseGameCr() {
    if (IsPaused) {
      IsPaused = false;

      // The pause menu is hidden before the heartbeats resume.
      yield return _MainUI.PauseMenuDisappear();

      FindObjectsOfType<Circuit>().ForEach(circuit => {
        circuit.Heartbeats = _SavedHeartbeat;
      });
    }
  }

  #region Sounds
  /// <summary>
  /// In capture mode the mixer is left alone in this and the other fade helpers, but their waits
  /// and callbacks still run.
  /// </summary>
  public void FadeOutMusicInstant() {
    if (!CaptureMode) {
      _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { _MusicMutedSnapshot }, new float[] { 1f }, 0);
    }
  }

  public Coroutine FadeOutMusic(Action fadedOutAction) {
    return StartCoroutine(FadeOutMusicCr(fadedOutAction));
  }

  /// <summary>
  /// Waits the full half second whether or not capture mode is on, then calls the optional action.
  /// The music switch methods put their clip change in that action so it happens after the fade.
  /// </summary>
  public IEnumerator FadeOutMusicCr(Action fadedOutAction) {
    float duration = 0.5f;
    if (!CaptureMode) {
      _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { _MusicMutedSnapshot }, new float[] { 1f }, duration);
    }

    yield return new WaitForSeconds(duration);

    if (fadedOutAction != null) {
      fadedOutAction();
    }
  }

  public void FadeInMusicInstant(AudioMixerSnapshot snapshot) {
    if (!CaptureMode) {
      _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshot }, new float[] { 1f }, 0);
    }
  }

  public Coroutine FadeInMusic(AudioMixerSnapshot snapshot, Action fadedInAction) {
    return StartCoroutine(FadeInMusicCr(snapshot, fadedInAction));
  }

  public IEnumerator FadeInMusicCr(AudioMixerSnapshot snapshot, Action fadedInAction) {
    float duration = 0.5f;
    if (!CaptureMode) {
        _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshot }, new float[] { 1f }, duration);
    }

    yield return new WaitForSeconds(duration);

    if (fadedInAction != null) {
      fadedInAction();
    }
  } 


  #endregion
  #region Game Quit

  public void StartQuitGame() {
      QuitGame();
  }

  public void QuitGame() {
    StartCoroutine(QuitGameCr());
  }

  public IEnumerator QuitGameCr() {

    // The flag starts false, so the game quits only if the Quit callback ran.
    bool quit = false;
    yield return MainUI.Instance.MessageBox.ShowModal(MessageBox.MessageType.Warning,
                                                      "Quit Game?",
                                                      "Quit", () => { quit = true; },
                                                     "Cancel", () => { quit = false; });

    if (quit) {
      Application.Quit();
    }
  }
  #endregion

  public void VoteOnGreenlight() {
    // Opens a fixed web page in the browser.
    Application.OpenURL("http://game.example/");
  }

  #region Temporary functions
  public void StartNotImplemented() {
      NotImplemented();
  }

  public void NotImplemented() {
    MainUI.Instance.MessageBox.ShowModal(MessageBox.MessageType.Error,
                               "Sorry, this hasn't been implemented yet.",
                               "Ok", null,
                               "Cancel", null);
  }
  #endregion

  public Coroutine DisplayEndOfDemo() {
    return StartCoroutine(DisplayEndOfDemoCr());
  }

  /// <summary>
  /// Fades out, starts the end music, unloads the level scenes and hides every other screen before
  /// the end screen appears.
  /// </summary>
  IEnumerator DisplayEndOfDemoCr() {
    yield return _MainUI.FaderAppear();

    SwitchToEndOfGameMusic();

    UnloadNonPersistentScenes();
    _MainUI.LevelMenuDisappear();
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideWinSection();
    _MainUI.HideLoseScreen();
    _MainUI.HideReadyScreen();
    _MainUI.SectionProgressDisappear();

    yield return new WaitForSeconds(0.25f);

    _MainUI.EndOfDemoAppear();
  }

  /// <summary>
  /// Flips each circuit's own flag, so circuits whose states differ stay different.
  /// </summary>
  public void FastForward() {
      foreach(Circuit c in FindObjectsOfType<Circuit>()) {
          c.FastForward = !c.FastForward;
      }
  }


  #region Music
  /// <summary>
  /// After the fade the win clip replaces the current one; outside capture mode the win snapshot is
  /// applied one second later.
  /// </summary>
  public void SwitchToWinMusic() {
    FadeOutMusic(() => {
      _MusicSoundSource.Stop();
      if (!CaptureMode) {
        StartCoroutine(SwitchToWinMixer());
      }
      _MusicSoundSource.clip = _WinMusic;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    });
  }

  IEnumerator SwitchToWinMixer() {
    yield return new WaitForSeconds(1);
    _MasterMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { _WinSnapshot }, new float[] { 1f }, 0f);
  }

  /// <summary>
  /// Loss returns to the default snapshot and the menu clip, the same as going to the main menu.
  /// </summary>
  public void SwitchToLossMusic() {
    FadeOutMusic(() => {
      _MusicSoundSource.Stop();
      if (!CaptureMode) {
        FadeInMusicInstant(_DefaultSnapshot);
      }
    _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    });
  }

  public void SwitchToMainMenuMusic() {
    FadeOutMusic(() => {
      _MusicSoundSource.Stop();
      if (!CaptureMode) {
        FadeInMusicInstant(_DefaultSnapshot);
      }
      _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    });
  }

  public void SwitchToEndOfGameMusic() {
    FadeOutMusic(() => {
      _MusicSoundSource.Stop();
      if (!CaptureMode) {
        FadeInMusicInstant(_DefaultSnapshot);
      }
      _MusicSoundSource.clip = _EndOfGameMusic;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    });
  }

  /// <summary>
  /// The level's own track, when set, overrides the shuffled playlist. The in-game snapshot is
  /// requested without a capture check because FadeInMusicInstant already skips it in capture mode.
  /// </summary>
  public void SwitchToCurrentLevelTrack() {
    FadeOutMusic(() => {
      _MusicSoundSource.Stop();
      FadeInMusicInstant(_InGameSnapshot);
      AudioClip clip = null;
      if (_CurrentLevelScript.LevelTrack != null) {
        clip = _CurrentLevelScript.LevelTrack;
      } else {
        clip = _LevelMusicTracksShuffled[_CurrentLevelMusicTrack];
      }
      _MusicSoundSource.clip = clip;
      _MusicSoundSource.loop = true;
      if (_Options.BackgroundMusic) {
        _MusicSoundSource.Play();
      }
    });
  }
  #endregion




  /// <summary>
  /// Draws without replacement: the pool is refilled from the asset's lines only when empty, so
  /// every line is returned once before any repeats. Lines split on CRLF, CR or LF, and a trailing
  /// line break adds an empty entry that can be drawn like any other.
  /// </summary>
  string GetGenericMessage(List<string> messages, TextAsset asset) {
    if (messages.Count == 0) {
      messages.AddRange(Regex.Split(asset.text, "\r\n|\r|\n"));
    }

    int index = UnityEngine.Random.Range(0, messages.Count);
    string message = messages[index];
    messages.RemoveAt(index);
    return message;
  }

  public string GetGenericReadyMessage() {
    return GetGenericMessage(_ReadyMessages, _ReadyMessagesAsset);
  }

  public string GetGenericDeathMessage() {
    return GetGenericMessage(_DeathMessages, _DeathMessagesAsset);
  }

  public string GetGenericVictoryMessage() {
    return GetGenericMessage(_VictoryMessages, _VictoryMessagesAsset);
  }

  /// <summary>
  /// Rebuilds the furthest iterator from the saved JSON; if parsing gives null it starts at section
  /// 0, group 0, level 0.
  /// </summary>
  public void LoadFurthestLevelIndex() {
    string json = PlayerPrefs.GetString(_furthestLevelKey, string.Empty);
    SaveLevelIndex saveLevelIndex = JsonUtility.FromJson<SaveLevelIndex>(json);
    if (saveLevelIndex != null) {
      _FurthestLevelIndex = new Levels.Iterator(
        Levels,
        saveLevelIndex.Section,
        saveLevelIndex.Group,
        saveLevelIndex.Level);
    } else {
      _FurthestLevelIndex = new Levels.Iterator(
        Levels, 0, 0, 0);
    }
  }

  /// <summary>
  /// Stores only the three position numbers; no PlayerPrefs.Save call is made here.
  /// </summary>
  public void SaveFurthestLevelIndex() {
    SaveLevelIndex saveLevelIndex = new SaveLevelIndex {
      Section = _FurthestLevelIndex.Section,
      Group = _FurthestLevelIndex.Group,
      Level = _FurthestLevelIndex.Level
    };

    string json = JsonUtility.ToJson(saveLevelIndex);
    PlayerPrefs.SetString(_furthestLevelKey, json);
  }

  #region Analytics

  /// <summary>
  /// Log a Custom Event that contains the level name, the outcome and the remaining timer values
  /// </summary>
  /// <param name="currentLevel"></param>
  /// <param name="winLose"></param>
  void LogLevelCompleteAnalytics(LevelInfo currentLevel, WinLoseState winLose) {

    // The outcome is stored as the enum value. Timer and detonation box entries share one counter,
    // so two timers and one box give the keys timer0, timer1 and detbox2.
    Dictionary<string, object> eventData = new Dictionary<string, object>();
    eventData.Add("name", currentLevel.SceneName);
    eventData.Add("outcome", winLose);

    Circuit circuit = FindObjectOfType<Circuit>();
    if (circuit != null) {
      var timers = circuit.GetComponentsInChildren<Timer>();
      int timerIndex = 0;
      foreach (var timer in timers) {
        eventData.Add("timer" + timerIndex, timer.TimeLeft);
        timerIndex++;
      }
      var deboxes = circuit.GetComponentsInChildren<DetonationBox>();
      foreach (var deb in deboxes) {
          eventData.Add("detbox" + timerIndex, deb.Seconds);
        timerIndex++;
      }
    }

    // The scene name is part of the event name, so each level logs its own event.
    Analytics.CustomEvent("LevelComplete_" + currentLevel.SceneName, eventData);

  }
  #endregion
}
