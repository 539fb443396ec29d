/*
 * Runs the AND-gate tutorial as a coroutine. It turns on the board's heartbeats, walks through
 * modal tutorial boxes pointing at the gate, and waits until the buzzer's output goes high. It
 * then shows a closing message and reports a win.
 */
using System;
using System.Collections;
using UnityEngine;

public class ANDGatesIntro : GameScriptBehaviour
{
    public Circuit Board;
    public Buzzer Buzzer;

    public TutorialSquare ANDBox;

    public RectTransform BottomMarker;
    public RectTransform ANDMarker;

    public Trace[] Traces;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        // When the global ShowCurrents setting is off, currents stay hidden during the explanation
        // and are shown only for the hands-on step below.
        if (!MetaGame.Instance.ShowCurrents)
        {
            Traces.ForEach(t => t.ShowCurrent = false);
        }

        Board.Heartbeats = true;
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker, "Alright, let's look at our first Logic Gate!", "Next >>");

        ANDBox.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker, "This red component here is an AND gate.", "Next >>");
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker, "The AND gate only lets current flow through if BOTH inputs have current flowing in.", "Next >>");

        if (!MetaGame.Instance.ShowCurrents)
        {
            Traces.ForEach(t => t.ShowCurrent = true);
        }
        // The modal gets a condition on the buzzer output, and the loop below still waits for it,
        // so the script cannot move on until the buzzer is on.
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker, "Try for yourself!", "Ok", () => Buzzer.OutputState);
        while (!Buzzer.OutputState)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        // Hides the currents again, but only when the global setting had them off to begin with.
        if (!MetaGame.Instance.ShowCurrents)
        {
            Traces.ForEach(t => t.ShowCurrent = false);
        }
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Great, you're ready to do some work!", "Next >>");

        // Always reports a win, because this script has no losing path.
        winLoseCallback(WinLoseState.Win);
    }
}
