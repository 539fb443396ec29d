/*
 * Plays a tutorial that introduces the detonator, then waits for the player to turn the switch on
 * and set it off. It then waits for the player to stop the spark and reports a win. All of it is
 * one coroutine that steps through modal messages and polls component state once per frame. In
 * capture mode the block is skipped and the callback is never called.
 */
using UnityEngine;
using System.Collections;

public class IntroToTimer2 : GameScriptBehaviour {

    public Circuit Board;
    public Switch Switch;
    public Timer Timer;
    public Detonator Detonator;
    public TutorialSquare TimerPowerSquare;
    public TutorialSquare TimerOutputSquare;
    public TutorialSquare DetonatorSquare;
    public TutorialSquare DetonatorPowerSquare;

    public RectTransform CrystalMarker;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        // Heartbeats are turned on before anything else, so the board is live while the messages
        // are shown.
        Board.Heartbeats = true;

        if (!MetaGame.Instance.CaptureMode) {
            
            DetonatorSquare.Show();
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "This familiar-looking device is a DETONATOR.");
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "It works very much like the Detonation Controller we've been dealing with until now.");
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "So long as it is powered, sending any current down the Detonate pin will send a spark down the detonation wire.");
            // The highlight is removed before the modal that asks for action, so it does not cover
            // the board during play.
            DetonatorSquare.Hide();
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Go ahead, turn the SWITCH on!", "Ok", () => Switch.OutputState);
            // The modal's condition may only decide how the message closes. This loop is what
            // holds the script until the detonator has actually fired.
            while (!Detonator.Detonated)
                yield return null;
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Whoops... If this was a real bomb, we'd be dead right now!");
            // The same condition is checked again by the loop below, so the script waits for the
            // spark to stop however the modal was closed.
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Turn it off so we can continue", "Got it!", () => !Detonator.SendingSpark);
            while (Detonator.SendingSpark)
                yield return null;
            // A one second pause gives the player time to see the board at rest before the win is
            // reported.
            yield return new WaitForSeconds(1f);
            winLoseCallback(WinLoseState.Win);

        }

    }
	
}
