/*
 * Walks the player through the XOR gate. The player flips one switch, then the other, so they can
 * see that having both inputs on stops the current. Each modal is followed by a per-frame poll of
 * the switch states, which is what actually advances the script. The branch after the first flip
 * chooses which switch to ask for next. The win is reported only after the final confirming modal.
 * Unlike some other tutorials, there is no capture-mode check.
 */
using UnityEngine;
using System.Collections;

public class IntroToXORGate : GameScriptBehaviour {

    public Circuit Board;
    public Switch TopSwitch;
    public Switch BottomSwitch;
    public TutorialSquare ORBox;

    public RectTransform ORMarker;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Fantastic Job again! Let's kick things up a notch!");

        ORBox.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "This black gate is an XOR gate.");
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "The XOR is a little different from the OR gate. It will let current through if EITHER input is receiving current, but NOT if BOTH inputs are receiving current at the same time!");
        // The condition accepts either switch, and the loop below it waits on the same
        // either-switch test.
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "This will make sense after you try: flip one of the switches!", "Ok", () => TopSwitch.State || BottomSwitch.State);
        ORBox.Hide();
        // The script waits until at least one switch is on, whichever way the modal closed.
        while (!TopSwitch.State && !BottomSwitch.State)
            yield return null;
        // The half-second pauses let the current visibly settle through the gate before the next
        // message.
        yield return new WaitForSeconds(0.5f);
        // If both switches came on in the same frame, the top branch is taken. Its wait for the
        // bottom switch then ends at once.
        if (TopSwitch.State) {
            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Good, the current is passing through, now flip the bottom switch!", "Ok", () => BottomSwitch.State);
            while (!BottomSwitch.State)
                yield return null;
        }
        else {
            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Good, the current is passing through, now flip the top switch!", "Ok", () => TopSwitch.State);
            while (!TopSwitch.State)
                yield return null;
        }
        // This pause lets the player see the output drop once both inputs are on, before the
        // explanation appears.
        yield return new WaitForSeconds(0.5f);
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Weird, huh?! Both switches are on, and yet the XOR gate isn't letting current through. This gate will only let one or the other, but not BOTH.");
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "That's why it's called the eXclusive OR gate, and it is very handy.");
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Feel free to play with it some more...");
        // This is the last modal, with a button label and no condition. The win is reported only
        // after it returns.
        yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Click here when you're ready to continue.", "Ok");

        winLoseCallback(WinLoseState.Win);
    }
}
