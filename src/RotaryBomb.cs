/*
 * Sets the armed indicator, shows an encouraging line, and waits for either the disarm pin or the
 * detonate pin to go high. On disarm it plays a sound and swaps the indicators. The result is read
 * from the disarm pin at the end.
 */
using UnityEngine;
using System.Collections;

public class RotaryBomb : GameScriptBehaviour {

    public Circuit Board;
    public Pin DisarmPin;
    public Pin DetonatePin;
    public ControlablePin DisarmedPin;
    public ControlablePin ArmedPin;
    public AudioClip DisarmClip;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        // Starts with the disarmed indicator off and the armed indicator on.
        DisarmedPin.SetState(false);
        ArmedPin.SetState(true);

        yield return MainUI.Instance.FBIGuyDialogBox.Say("You got this! ROTARY SWITCHES, AND gates and OR gates!", true, null, MainUI.DialogBoxLocation.Center);

        // The wait ends on whichever pin goes high first.
        while (!DisarmPin.CurrentState && !DetonatePin.CurrentState)
            yield return null;
        // If both pins go high in the same frame, the disarm branch runs and the result is a win.
        if (DisarmPin.CurrentState) {
            GetComponent<AudioSource>().PlayOneShot(DisarmClip);
            DisarmedPin.SetState(true);
            ArmedPin.SetState(false);
        }

        // DisarmPin is read again here. It is the only thing deciding between win and lose.
        winLoseCallback(DisarmPin.CurrentState ? WinLoseState.Win : WinLoseState.Lose);
    }

}
