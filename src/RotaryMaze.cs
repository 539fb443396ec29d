/*
 * Runs a maze where the player routes a repeating serial signal from the input to an output LED. A
 * separate coroutine drives the control pin forever. The main coroutine shows a prompt, hides the
 * serial highlight boxes, and polls the LED each frame until it lights, then reports a win.
 */
using UnityEngine;
using System.Collections;

public class RotaryMaze : GameScriptBehaviour {

    public Circuit Board;
    public TutorialSquare[] SerialBoxes;
    
    public RectTransform BottomMarker;
    public ControlablePin ControlPin;
    public Led OutLed;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;
        // The signal coroutine is not stopped when the win is reported.
        StartCoroutine(ControlPinSignal());

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Try to get the signal across from the IN port to the OUT port.", "Ok", () => OutLed.OutputState);

        // The highlight boxes are hidden only after the modal returns.
        SerialBoxes.ForEach(sb => sb.Hide());
        
        // The LED must actually be on, whatever way the modal closed.
        while (!OutLed.OutputState)
            yield return null;

        winLoseCallback(WinLoseState.Win);
    }

    IEnumerator ControlPinSignal() {
        // There are 21 bits, each held for 0.05 s, so one cycle takes 1.05 s before it repeats.
        bool[] signal = {
            true,
            false,
            true,
            true,
            false,
            true,
            false,
            false,
            true,
            true,
            true,
            false,
            true,
            false,
            true,
            false,
            true,
            true,
            false,
            true,
            false
        };
        while (true) {
            for (int i = 0; i < signal.Length; i++) {
                ControlPin.SetState(signal[i]);
                yield return new WaitForSeconds(.05f);
            }
        }
    }
}
