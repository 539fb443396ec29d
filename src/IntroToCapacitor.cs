/*
 * Runs the capacitor tutorial: a series of modal boxes explaining the part, each waiting for a
 * button press or a condition. The player charges the capacitor by turning the switch on, waiting
 * until five bars are lit, then turns it off. After that, the script explains discharge and always
 * reports a win.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntroToCapacitor : GameScriptBehaviour
{
    public Circuit Board;
    public Switch Switch;
    public Accumulator Capacitor;

    public TutorialSquare CapacitorSquare;

    public RectTransform CapacitorMarker;
    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        CapacitorSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker, "Let's look at a fun new component! This here is a CAPACITOR.", "Next >>");
        yield return
            MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker,
                "CAPACITORS can be charged and discharged. Let's see what that means!", "Next >>");

        // Hides the highlight after the first two messages, while the later messages still point
        // at the same marker.
        CapacitorSquare.Hide();
        yield return
            MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker,
                "As a CAPACITOR lets current through, it also starts to store some of that current.", "Next >>");

        // The modal's condition and the loop below both wait for the switch to be on before
        // charging can be watched.
        yield return MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker, "Flip the switch to see what that looks like!", "Ok", () => Switch.State);
        while (!Switch.State)
        {
            yield return null;
        }

        // Waits for at least five lit bars. If the player turns the switch off earlier, the count
        // may stop rising and this loop keeps waiting.
        while (Capacitor.LitBarCount < 5)
        {
            yield return null;
        }
        // A short pause so the fifth bar is visible before the next box appears.
        yield return new WaitForSeconds(0.5f);

        yield return MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker,
            "Excellent, the capacitor is charged! Now flip the switch back off!", "Ok", () => !Switch.State);
        // Waits until the switch is off again, which matches the modal's condition.
        while (Switch.State)
        {
            yield return null;
        }

        // Gives the capacitor 1.5 seconds to discharge on screen before the explanation appears.
        yield return new WaitForSeconds(1.5f);

        yield return MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker,
                "Once it stops receiving current, the CAPACITOR is still able to supply current out for a short period of time.",
                "Next >>");

        yield return
            MainUI.Instance.TutorialBox.ShowModal(CapacitorMarker, "It's like a tiny rechargeable BATTERY.",
                "Next >>");

        // There is no losing path; finishing the steps always counts as a win.
        winLoseCallback(WinLoseState.Win);
    }
}
