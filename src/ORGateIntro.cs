/*
 * Introduces the OR gate. Current display is hidden during the opening messages and shown while
 * the player experiments. The script waits for the buzzer to sound and then stop before hiding the
 * current again and reporting a win. It uses the same modal-then-poll pattern as the other
 * tutorials.
 */
using UnityEngine;
using System.Collections;

public class ORGateIntro : GameScriptBehaviour {

    public Circuit Board;
    public Buzzer Buzzer;
    public TutorialSquare ORBox;
    
    public RectTransform BottomMarker;
    public RectTransform ORMarker;

    public Trace[] Traces;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        // Current flow is hidden on every trace while the gate is first described.
        Traces.ForEach(t => t.ShowCurrent = false);
        Board.Heartbeats = true;

        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Great job back there! Time to learn about another logic gate!");

        ORBox.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "This yellow component is an OR gate.");
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "The OR gate lets current flow through its output if EITHER inputs have current flowing in.");
        // Current is shown only once the player is asked to try the gate.
        Traces.ForEach(t => t.ShowCurrent = true);
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Try for yourself!", "Ok", () => Buzzer.OutputState);
        ORBox.Hide();
        // The script waits for the buzzer to turn on, then waits again for it to turn off. Both
        // transitions are needed before it moves on.
        while (!Buzzer.OutputState)
            yield return null;
        while (Buzzer.OutputState)
            yield return null;
        // Current display is hidden again for the closing message.
        Traces.ForEach(t => t.ShowCurrent = false);

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Alright, now the fun can begin!", "Ok");

        winLoseCallback(WinLoseState.Win);
    }

}
