/*
 * Introduces rotary switches and asks the player to light an LED by choosing a path. Traces are
 * only hidden or shown when the global current display is off, so that setting is left alone when
 * it is on. Capture mode skips the whole sequence and no result is reported. After the LED lights,
 * a one-second pause comes before the closing message and the win.
 */
using UnityEngine;
using System.Collections;

public class RotarySwitchIntro : GameScriptBehaviour {

    public Circuit Board;
    public Led Led;
    public TutorialSquare[] RotarySwitches;
    
    public RectTransform BottomMarker;
    public RectTransform RotaryMarker;

    public Trace[] Traces;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        // When ShowCurrents is already on, the traces keep showing current the whole time.
        if (!MetaGame.Instance.ShowCurrents)
            Traces.ForEach(t => t.ShowCurrent = false);
        Board.Heartbeats = true;

        if (!MetaGame.Instance.CaptureMode) {
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "Let's check out another couple of components!");

            RotarySwitches.ForEach(s => s.Show());
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "These guys are ROTARY SWITCHES.");
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "ROTARY SWITCHES allow you to select which path the current takes.");
            // Current display is turned on just before the player is asked to act.
            if (!MetaGame.Instance.ShowCurrents)
                Traces.ForEach(t => t.ShowCurrent = true);
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "Try to turn on the DISPLAY!", "Ok", () => Led.OutputState);
            // The switch highlights are removed before the wait, so they don't cover the board.
            RotarySwitches.ForEach(s => s.Hide());

            // The LED must actually be lit before the script moves on.
            while (!Led.OutputState)
                yield return null;

            // The one-second pause lets the lit LED be seen before current display is hidden
            // again.
            yield return new WaitForSeconds(1f);
            if (!MetaGame.Instance.ShowCurrents)
                Traces.ForEach(t => t.ShowCurrent = false);
            yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "You do indeed!");
            winLoseCallback(WinLoseState.Win);
        }

    }
}
