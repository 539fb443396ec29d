/*
 * Base class for level scripts. Inspector fields supply messages, music and screen options through
 * virtual properties that subclasses may override, and subclasses must provide RunScript.
 * RunReadyScript and RunPostScript start coroutines that drive MainUI and MetaGame around a level.
 * The ready step blocks interaction while the ready screen and message show. The post step either
 * shows a win screen with win music, starts the next level, or plays loss music and shows the lose
 * screen. Empty messages fall back to generic ones from MetaGame.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class GameScriptBehaviour : MonoBehaviour, IGameScript
{
    [SerializeField, Multiline] private string _ReadyMessage;
    [SerializeField] private bool _DisplayWinScreen;

    [SerializeField, Multiline] private string _VictoryMessage;
    [SerializeField, Multiline] private string _DefeatMessage;

    [SerializeField] private bool _KeepMusicFromPreviousLevel;
    [SerializeField] private AudioClip _LevelTrack;
    [SerializeField] private bool _DisplayReadyScreen = true;
    [SerializeField] private bool _DisplayFastForward = true;

    public virtual bool DisplayReadyScreen { get { return _DisplayReadyScreen; } }
    public virtual string ReadyMessage { get { return _ReadyMessage; } }
    public virtual bool DisplayWinScreen { get { return _DisplayWinScreen; } }
    public virtual string VictoryMessage { get { return _VictoryMessage; } set { _VictoryMessage = value; }}
    public virtual string DefeatMessage { get { return _DefeatMessage; } set { _DefeatMessage = value; } }
    public virtual bool DisplayFastForward { get { return _DisplayFastForward; } set { _DisplayFastForward = value; } }
    public virtual bool KeepMusicFromPreviousLevel { get { return _KeepMusicFromPreviousLevel; } }
    public virtual AudioClip LevelTrack { get {return _LevelTrack;} }

    /// <summary>
    /// Virtual so that a subclass can replace the ready step; the default reads ReadyMessage
    /// through the property, so overrides of it apply.
    /// </summary>
    public virtual Coroutine RunReadyScript(bool isLastInSection)
    {
        return StartCoroutine(ReadyScriptCr(ReadyMessage, isLastInSection));
    }
    public IEnumerator ReadyScriptCr(string message, bool isLastInSection)
    {
        // Interaction stays off for the whole ready sequence and returns only after the ready
        // screen hides; without a ready screen, interaction is enabled before the background
        // disappears.
        if (DisplayReadyScreen)
        {
            MetaGame.Instance.PlayerCanInteract = false;
            MainUI.Instance.ShowReadyScreen();

            yield return new WaitForSeconds(0.25f);
            yield return MainUI.Instance.CurrentBackgroundDisappear();

            // A null or empty message both fall back to the generic ready text.
            if (message == null || message.Length == 0)
            {
                message = MetaGame.Instance.GetGenericReadyMessage();
            }
            yield return MainUI.Instance.ShowReadyMessage(message, isLastInSection);

            MainUI.Instance.HideReadyScreen();
            MetaGame.Instance.PlayerCanInteract = true;
        }
        else
        {
            MetaGame.Instance.PlayerCanInteract = true;
            yield return MainUI.Instance.CurrentBackgroundDisappear();
        }
    }

    public abstract Coroutine RunScript(Action<WinLoseState> winLoseCallback);

    public virtual Coroutine RunPostScript(bool victory, bool isLastInSection)
    {
        return StartCoroutine(PostScriptCr(victory, isLastInSection));
    }
    public IEnumerator PostScriptCr(bool victory, bool isLastInSection)
    {
        if (victory)
        {
            // Without a win screen the next level starts at once, with no win music and no delay.
            if (DisplayWinScreen)
            {
                MetaGame.Instance.SwitchToWinMusic();
                yield return new WaitForSeconds(1f);
                MainUI.Instance.LevelMenuDisappear();
                string message = VictoryMessage;
                if (message == null || message.Length == 0)
                {
                    message = MetaGame.Instance.GetGenericVictoryMessage();
                }
                // The last level of a section gets the section-complete screen instead of the
                // per-level win screen.
                if (isLastInSection)
                {
                    MainUI.Instance.ShowWinSection(message);
                }
                else
                {
                    MainUI.Instance.ShowWinScreen(message);
                }
            }
            else
            {
                MetaGame.Instance.PlayNextLevel();
            }
        }
        else
        {
            MetaGame.Instance.SwitchToLossMusic();
            MainUI.Instance.LevelMenuDisappear();
            string message = DefeatMessage;
            if (message == null || message.Length == 0)
            {
                message = MetaGame.Instance.GetGenericDeathMessage();
            }
            MainUI.Instance.ShowLoseScreen(message);

            // The lose screen stays up for 1.5 s before the currents are revealed and the screen
            // fades.
            yield return new WaitForSeconds(1.5f);

            // After a loss, if currents are not already shown, every Trace in the scene is made to
            // show its current.
            if (!MetaGame.Instance.ShowCurrents)
            {
                FindObjectsOfType<Trace>().ForEach(t => t.ShowCurrent = true);
            }

            MainUI.Instance.FadeOutLostScreen();
        }
    }
}
