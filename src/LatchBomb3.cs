/*
 * Plays a looping serial data and clock pattern on two pins and waits for the disarm pin to go
 * high. It then plays a sound, flips the armed and disarmed indicators, and reports a win one
 * frame later. The signal coroutine is started separately and keeps running after this script
 * ends.
 */
using UnityEngine;
using System.Collections;

public class LatchBomb3 : GameScriptBehaviour {

    public Circuit Board;
    public ControlablePin DataPin;
    public ControlablePin ClockPin;
    public Pin DisarmPin;
    public ControlablePin DisarmedPin;
    public ControlablePin ArmedPin;
    public AudioClip DisarmClip;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        // The signal coroutine is not stored or stopped here. It runs for as long as this
        // behaviour runs coroutines.
        StartCoroutine(SignalCr());

        // The indicators start in the armed state.
        DisarmedPin.SetState(false);
        ArmedPin.SetState(true);
        while (!DisarmPin.CurrentState)
            yield return null;
        if (DisarmPin.CurrentState) {
            GetComponent<AudioSource>().PlayOneShot(DisarmClip);
            DisarmedPin.SetState(true);
            ArmedPin.SetState(false);
        }

        // One frame passes between changing the indicators and reporting the win.
        yield return null;
        winLoseCallback(WinLoseState.Win);
    }

    IEnumerator SignalCr() {

        // Each entry is one data bit sent with a single clock pulse, five bits per cycle.
        bool[] signal = {
            true,
            true,
            false,
            true,
            false
        };

        // For each bit, data is set while the clock is high for 0.3 s, then both drop for 0.3 s.
        // One full cycle takes 5 × 0.6 = 3 s.
        while (true) {
            for (int i = 0; i < signal.Length; i++) {
                DataPin.SetState(signal[i]);
                ClockPin.SetState(true);
                yield return new WaitForSeconds(0.3f);
                DataPin.SetState(false);
                ClockPin.SetState(false);
                yield return new WaitForSeconds(0.3f);
            }
        }

    }
}
