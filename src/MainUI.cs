using UnityEngine;
using UnityEngine.UI;

using System.Collections;

/// <summary>
/// Manages the animations and sequencing for the main menu and all it's sub-menus
/// </summary>
public class MainUI : MonoBehaviourSingleton<MainUI>
{
	//========================================================================================================================
	[Header("Main Menu Animators")]
	[SerializeField] private Animator _MainMenuAnimator;
	/// <summary>
	/// Also switched off by CurrentBackgroundDisappear together with the background.
	/// </summary>
	[SerializeField] private Animator _FaderAnimator;
	[SerializeField] private Animator _BackgroundAnimator;
	[SerializeField] private Animator _MainLogoAnimator;
	[SerializeField] private Animator _GradientAnimator;
	[SerializeField] private Animator _MenuGroupAnimator;
	[SerializeField] private Animator _CopyrightAnimator;
	[SerializeField] private Animator _EndOfDemoAnimator;

	//========================================================================================================================
	[Header("Main Menu Buttons")]
	[SerializeField] private Animator _NewGameAnimator;
	[SerializeField] private Animator _ContinueAnimator;
	[SerializeField] private Animator _ExitAnimator;
	[SerializeField] private Animator _OptionsAnimator;
	[SerializeField] private Animator _CreditsAnimator;

	//========================================================================================================================
	[Header("Level Select Buttons")]
	[SerializeField] private RectTransform _LevelSelectButtonsRoot;
	
	//========================================================================================================================
	[Header("Dialogs")]
	[SerializeField] private DialogBox _HRLadyDialogBox;
	[SerializeField] private DialogBox _TeacherDialogBox;
	[SerializeField] private DialogBox _FBIGuyDialogBox;

	[SerializeField] private RectTransform _LeftDialogBoxLoc;
	[SerializeField] private RectTransform _RightDialogBoxLoc;
	[SerializeField] private RectTransform _CenterDialogBoxLoc;

	public DialogBox HRLady { get { return _HRLadyDialogBox; } }
	public DialogBox Teacher { get { return _TeacherDialogBox; } }
	public DialogBox FBIGuyDialogBox { get { return _FBIGuyDialogBox; } }

    public enum DialogBoxLocation
    {
        Left,
        Right,
        Center
    }
    
    //========================================================================================================================
	[Header("Message Boxes")]
	[SerializeField] private MessageBox _MessageBox;
    [SerializeField] private TutorialBox _TutorialBox;

    public MessageBox MessageBox { get { return _MessageBox; } }
    public TutorialBox TutorialBox { get { return _TutorialBox; } }
    
    //========================================================================================================================
    [Header("Win/Lose Screen")]
	[SerializeField] private WinScreen _WinScreen;
	[SerializeField] private WinSection _WinSection;
	[SerializeField] private LoseScreen _LoseScreen;
	
	//========================================================================================================================
	[Header("Progress Screen")]
	[SerializeField] private SectionProgressMenu _SectionProgress;
	
	//========================================================================================================================
	[Header("Ready Screen")]
	[SerializeField] private ReadyScreen _ReadyScreen;
	
	[SerializeField] private ReadyMessage _ReadyMessage;
	[SerializeField] private ReadyMessage _ReadyMessageBoss;
	//========================================================================================================================
	[Header("Pause Menu")]
	[SerializeField] private PauseMenu _PauseMenu;

	//========================================================================================================================
	[Header("Level Selection Menu")]
	[SerializeField] private LevelSelectMenu2 _LevelSelectMenu;
	
	//========================================================================================================================
	[Header("Level Menu")]
	[SerializeField] private LevelMenu _LevelMenu;

	public LevelMenu LevelMenu { get { return _LevelMenu; } }
	
	//========================================================================================================================
	/// <summary>
	/// Checks if the Main Menu is visible
	/// </summary>
	public bool MainMenuActive
	{
		get
		{
			return _MainMenuAnimator.GetBool("Visible");
		}
	}
	
	/// <summary>
	/// These two images swap between New Game and Continue sprites when the main menu appears.
	/// </summary>
	[SerializeField] private Image _NewGameShadowImage;
	[SerializeField] private Image _NewGameImage;
	
	//========================================================================================================================
	[Header("Options Menu")]
	[SerializeField] private OptionsScreen _OptionScreen;
	
	//========================================================================================================================
	[Header("Credits Screen")]
	[SerializeField] private CreditScreen _CreditScreen;
	
	[Header("Other")]
	[SerializeField] private RectTransform _ReadyMessageBox;

	[SerializeField] private Sprite _NewGameShadowSprite;
	[SerializeField] private Sprite _NewGameSprite;
	[SerializeField] private Sprite _ContinueShadowSprite;
	[SerializeField] private Sprite _ContinueSprite;
	
	// Use this for initialization
	private void Start() 
	{
	}
	
	// Update is called once per frame
	private void Update() 
	{
		// Hot keys used for a demo
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			MainMenuAppear();
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			MainMenuDisappear();
		}
	}

	[SerializeField] private Text _DebugSceneNumber;

	/// <summary>
	/// Sets the ui to show the current scene number in debug builds
	/// </summary>
	public void SetSceneNumber(string sceneNumber)
	{
		// Outside debug builds the label keeps its scene setting and the number is ignored.
		if(Debug.isDebugBuild)
		{
			_DebugSceneNumber.gameObject.SetActive(true);
			_DebugSceneNumber.text = sceneNumber;
		}
	}

	/// <summary>
	/// Sets the UI to show all the Main Menu animation and buttons
	/// </summary>
	public Coroutine MainMenuAppear()
	{
		return StartCoroutine(MainMenuAppearCr());
	}
	
	/// <summary>
	/// Sets the UI to hide all the Main Menu animation and buttons
	/// </summary>
	public Coroutine MainMenuDisappear()
	{
		return StartCoroutine(MainMenuDisappearCr());
	}
	
	/// <summary>
	/// Shows the pause menu buttons
	/// </summary>
	public Coroutine PauseMenuAppear()
	{
		return StartCoroutine(PauseMenuAppearCr());
	}
	
	/// <summary>
	/// Hides the pause menu buttons
	/// </summary>
	public Coroutine PauseMenuDisappear()
	{
		return StartCoroutine(PauseMenuDisappearCr());
	}
	
	/// <summary>
	/// Shows the level select menu
	/// </summary>
	public Coroutine LevelSelectMenuAppear()
	{
		return StartCoroutine(LevelSelectMenuAppearCr());
	}
	
	/// <summary>
	/// Hides the level select menu
	/// </summary>
	public Coroutine LevelSelectMenuDisappear()
	{
		return StartCoroutine(LevelSelectMenuDisappearCr());
	}
	
	/// <summary>
	/// Shows the section progress menu
	/// </summary>
	public Coroutine SectionProgressAppear(int currentSection)
	{
		return StartCoroutine(SectionProgressAppearCr(currentSection));
	}
	
	/// <summary>
	/// Hides the section progress menu
	/// </summary>
	public Coroutine SectionProgressDisappear()
	{
		return StartCoroutine(SectionProgressDisappearCr());
	}
	
	/// <summary>
	/// Ends the section progress menu
	/// </summary>
	public Coroutine SectionProgressEnd()
	{
		return StartCoroutine(SectionProgressEndCr());
	}
	
	/// <summary>
	/// Updates the section screen to show current progress
	/// </summary>
	/// <param name="currentSection">The section to update</param>
	/// <param name="state">The state to give the section</param>
	public Coroutine SectionProgressUpdateSection(int currentSection, ProgressSection.State state)
	{
		return StartCoroutine(SectionProgressUpdateSectionCr(currentSection, state));
	}
	
	/// <summary>
	/// Shows the level menu which houses puzzle specific options
	/// </summary>
	public Coroutine LevelMenuAppear(bool showFastForward)
	{
		return StartCoroutine(LevelMenuAppearCr(showFastForward));
	}
	
	/// <summary>
	/// Hides the level menu which houses puzzle specific options
	/// </summary>
	public Coroutine LevelMenuDisappear()
	{
		return StartCoroutine(LevelMenuDisappearCr());
	}


	
	/// <summary>
	/// Causes the options menu to appear on screen
	/// </summary>
	public Coroutine OptionsMenuAppear()
	{
		return StartCoroutine(OptionsMenuAppearCr());
	}
	
	/// <summary>
	/// Causes the options menu to disappear from screen
	/// </summary>
	public Coroutine OptionsMenuDisappear()
	{
		return StartCoroutine(OptionsMenuDisappearCr());
	}
	
	/// <summary>
	/// Causes the credits menu to appear on screen
	/// </summary>
	public Coroutine CreditsScreenAppear()
	{
		return StartCoroutine(CreditScreenAppearCr());
	}
	
	/// <summary>
	/// Causes the credits menu to disappear from screen
	/// </summary>
	public Coroutine CreditsScreenDisappear()
	{
		return StartCoroutine(CreditScreenDisappearCr());
	}
	
	/// <summary>
	/// Causes the main menu background to appear
	/// </summary>
	public Coroutine BackgroundAppear()
	{
		return StartCoroutine(MainMenuBackgroundAppearCr());
	}
	
	/// <summary>
	/// Causes the main menu background to disappear
	/// </summary>
	public Coroutine BackgroundDisappear()
	{
		return StartCoroutine(MainMenuBackgroundDisappearCr());
	}
	
	/// <summary>
	/// Causes the screen fader to appear
	/// </summary>
	public Coroutine FaderAppear()
	{
		return StartCoroutine(FaderAppearCr());
	}
	
	/// <summary>
	/// Causes the screen fader to disappear
	/// </summary>
	public Coroutine FaderDisappear()
	{
		return StartCoroutine(FaderDisappearCr());
	}
	
	/// <summary>
	/// Causes the end of demo screen to appear
	/// </summary>
	public Coroutine EndOfDemoAppear()
	{
		return StartCoroutine(EndOfDemoAppearCr());
	}
	
	/// <summary>
	/// Causes the end of demo screen to disappear
	/// </summary>
	public Coroutine EndOfDemoDisappear()
	{
		return StartCoroutine(EndOfDemoDisappearCr());
	}
	
	/// <summary>
	/// Hides the current background 
	/// </summary>
	public Coroutine CurrentBackgroundDisappear()
	{
		return StartCoroutine(CurrentBackgroundDisappearCr());
	}
	
	/// <summary>
	/// Shows the ready screen
	/// </summary>
	public void ShowReadyScreen()
	{
		_ReadyScreen.Show();
	}
	
	/// <summary>
	/// Hides the ready screen
	/// </summary>
	public void HideReadyScreen()
	{
		_ReadyScreen.Hide();
	}
	
	/// <summary>
	/// Shows the win screen
	/// </summary>
	public void ShowWinScreen(string congratulationMessage)
	{
		_WinScreen.Show(congratulationMessage);
	}
	
	/// <summary>
	/// Shows the win section screen
	/// </summary>
	public void ShowWinSection(string congratulationMessage)
	{
		_WinSection.Show(congratulationMessage);
	}
	
	/// <summary>
	/// Hides the win screen
	/// </summary>
	public void HideWinScreen()
	{
		_WinScreen.Hide();
	}
	
	/// <summary>
	/// Hides the win section screen
	/// </summary>
	public void HideWinSection()
	{
		_WinSection.Hide();
	}
	
	/// <summary>
	/// Shows the lose screen
	/// </summary>
	public void ShowLoseScreen(string sorryMessage)
	{
		_LoseScreen.Show(sorryMessage);
	}
	
	/// <summary>
	/// Hides the lose screen
	/// </summary>
	public void HideLoseScreen()
	{
		_LoseScreen.Hide();
	}
	
	/// <summary>
	/// Play a fade out anim on the lost screen
	/// </summary>
	public void FadeOutLostScreen()
	{
		_LoseScreen.FadeOut();
	}

	/// <summary>
	/// After a new game, the player won't see a big change in the UI.
	/// To fix that we flash New Game in the Main Menu for half a second
	/// </summary>
	public Coroutine AcknowledgeNewGame()
	{
		return StartCoroutine(AcknowledgeNewGameCr());
	}

	private IEnumerator MainMenuAppearCr()
	{
		// De-activate and re-activate the Buttons used for the Main Menu.
		// Without doing this 'highlighted' or 'pressed' states will occur incorrectly on invisible buttons
		var mainMenuButtons = _MainMenuAnimator.GetComponentsInChildren<Button>();
		foreach(var button in mainMenuButtons)
		{
			// Toggling the object off and on resets the button's visual state.
			button.gameObject.SetActive(false);
			button.gameObject.SetActive(true);
		}
		
		// Show the menu buttons with a nice stagger effect to help accent
		// the buttons ‘pop off’ from the background logo
		_MainMenuAnimator.SetBool("Visible", true);
		_MainLogoAnimator.SetBool("Visible", true);
		
		yield return new WaitForSeconds(0.25f);
		_GradientAnimator.SetBool("Visible", true);
		_CopyrightAnimator.SetBool("Visible", true);
		
		// The NewGame and Continue buttons desire a dynamic state set by the game.
		yield return new WaitForSeconds(0.4f);
		
		// The sprites are chosen after the 0.4 s wait, so IsNewGame is read then and not when the
		// coroutine started.
		if(MetaGame.Instance.IsNewGame)
		{
			// Initial game state
			_NewGameShadowImage.sprite = _NewGameShadowSprite;
			_NewGameImage.sprite = _NewGameSprite;
			
			// In a new game the Continue button stays visible but cannot be pressed.
			_ContinueAnimator.GetComponent<Button>().interactable = false;
		}
		else
		{
			// Game State is in progress
			_NewGameShadowImage.sprite = _ContinueShadowSprite;
			_NewGameImage.sprite = _ContinueSprite;
			
			_ContinueAnimator.GetComponent<Button>().interactable = true;
		}
		
		// Activate the buttons on the menu
		_MenuGroupAnimator.SetBool("Visible", true);
	}
	
	/// <summary>
	/// Reverses the appear order, 0.25 s per step, so the buttons go first and the main menu
	/// animator last.
	/// </summary>
	private IEnumerator MainMenuDisappearCr()
	{
		// Tell the menu buttons to disappear
		_MenuGroupAnimator.SetBool("Visible", false);
		_CopyrightAnimator.SetBool("Visible", false);
		
		// Slowly remove the background gradient
		yield return new WaitForSeconds(0.25f);
		_GradientAnimator.SetBool("Visible", false);
		
		// Slowly remove the main logo
		yield return new WaitForSeconds(0.25f);
		_MainLogoAnimator.SetBool("Visible", false);
		
		// Completely de-activate the main menu
		yield return new WaitForSeconds(0.25f);
		_MainMenuAnimator.SetBool("Visible", false);
	}
	
	private IEnumerator PauseMenuAppearCr()
	{
		_PauseMenu.Show();
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator PauseMenuDisappearCr()
	{
		_PauseMenu.Hide();
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator LevelMenuAppearCr(bool showFastForward)
	{
		_LevelMenu.Show(showFastForward);
		
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator LevelMenuDisappearCr()
	{
		_LevelMenu.Hide();
		
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator OptionsMenuAppearCr()
	{
		_OptionScreen.Show();
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator OptionsMenuDisappearCr()
	{
		_OptionScreen.Hide();
		yield return new WaitForSeconds(0.25f);
	}

	private IEnumerator CreditScreenAppearCr()
	{
		_CreditScreen.Show();
		
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator CreditScreenDisappearCr()
	{
		_CreditScreen.Hide();
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator FaderAppearCr()
	{
		_FaderAnimator.SetBool("Visible", true);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator FaderDisappearCr()
	{
		_FaderAnimator.SetBool("Visible", false);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator EndOfDemoAppearCr()
	{
		_EndOfDemoAnimator.SetBool("Visible", true);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator EndOfDemoDisappearCr()
	{
		_EndOfDemoAnimator.SetBool("Visible", false);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator MainMenuBackgroundDisappearCr()
	{
		_BackgroundAnimator.SetBool("Visible", false);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator MainMenuBackgroundAppearCr()
	{
		_BackgroundAnimator.SetBool("Visible", true);
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator CurrentBackgroundDisappearCr()
	{
		_FaderAnimator.SetBool("Visible", false);
		_BackgroundAnimator.SetBool("Visible", false);
		yield return new WaitForSeconds(0.25f);
	}

	private IEnumerator AcknowledgeNewGameCr()
	{
		// Layer 1 of the New Game animator is given full weight for 0.5 s and then zeroed, so that
		// layer must exist in its controller.
		_NewGameAnimator.SetLayerWeight(1, 1);
		yield return new WaitForSeconds(0.5f);
		_NewGameAnimator.SetLayerWeight(1, 0);
	}
	
	private IEnumerator LevelSelectMenuAppearCr()
	{
		_LevelSelectMenu.Show();

		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator LevelSelectMenuDisappearCr()
	{
		_LevelSelectMenu.Hide();
		
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator SectionProgressAppearCr(int currentSection)
	{
		_SectionProgress.Show(currentSection);
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator SectionProgressUpdateSectionCr(int currentSection, ProgressSection.State state)
	{
		// Waits for the progress menu's own update coroutine, so callers can yield until it
		// finishes.
		yield return StartCoroutine(_SectionProgress.UpdateSection(currentSection, state));
	}
	
	private IEnumerator SectionProgressDisappearCr()
	{
		_SectionProgress.Hide();
		
		yield return new WaitForSeconds(0.25f);
	}
	
	private IEnumerator SectionProgressEndCr()
	{
		_SectionProgress.End();
		
		// Ends at once; it only has a coroutine form to match the other calls.
		yield break;
	}
	
	/// <summary>
	/// Reparents without keeping world position, so the box takes the layout of its new anchor;
	/// other values do nothing.
	/// </summary>
	public void SetRectTransformToLocation(RectTransform dialogBox, DialogBoxLocation loc)
	{
		switch (loc) 
		{
		case DialogBoxLocation.Left:
			dialogBox.SetParent(_LeftDialogBoxLoc, false);
			break;
		case DialogBoxLocation.Right:
			dialogBox.SetParent(_RightDialogBoxLoc, false);
			break;
		case DialogBoxLocation.Center:
			dialogBox.SetParent(_CenterDialogBoxLoc, false);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// The last level of a section gets the boss box, every other level the ordinary one.
	/// </summary>
	public Coroutine ShowReadyMessage(string text, bool isLastInSection)
	{
		return (isLastInSection ? _ReadyMessageBoss : _ReadyMessage).ShowModal(text);
	}

    /// <summary>
    /// Optional arguments pass straight through to the tutorial box.
    /// </summary>
    public Coroutine ShowTutorial(RectTransform marker, string text, string okText = "Next >>", System.Func<bool> skipCondition = null, System.Action okAction = null, Color? colorOverride = null)
    {
        return TutorialBox.ShowModal(marker, text, okText, skipCondition, okAction, colorOverride);
    }
    
    /// <summary>
    /// The toggle handlers copy the toggle's state into the matching MetaGame setting.
    /// </summary>
    public void SetBackgroundMusicFromToggle(Toggle toggle)
	{
		MetaGame.Instance.BackgroundMusic = toggle.isOn;
	}

	public void SetTimerFXFromToggle(Toggle toggle)
	{
		MetaGame.Instance.TimerFX = toggle.isOn;
	}

	public void SetExplosionFXFromToggle(Toggle toggle)
	{
		MetaGame.Instance.ExplosionFX = toggle.isOn;
	}

	public void SetShowCurrentsFromToggle(Toggle toggle)
	{
		MetaGame.Instance.ShowCurrents = toggle.isOn;
	}

	public void SetLongTimersFromToggle(Toggle toggle)
	{
		MetaGame.Instance.LongTimers = toggle.isOn;
	}
}
