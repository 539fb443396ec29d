/*
 * Runs a bomb that ends when current reaches either the disarm pin or the detonate pin. At the
 * start, the armed indicator pin is lit and the disarmed one is off. A parallel coroutine keeps
 * the wire uncuttable until a short dialogue has played. On disarm, it plays a sound and swaps the
 * indicators before reporting the outcome.
 */
using System;
using System.Collections;
using UnityEngine;

public class CutWireXORBomb : GameScriptBehaviour
{
    public Circuit Board;
    public Wire Wire;

    public Pin DisarmPin;
    public Pin DetonatePin;

    public ControlablePin DisarmedPin;
    public ControlablePin ArmedPin;

    public AudioClip DisarmClip; 

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;
        // Sets the starting indicator states: disarmed off, armed on.
        DisarmedPin.SetState(false);
        ArmedPin.SetState(true);

        // Not awaited, so the dialogue runs while the loop below is already polling the pins.
        StartCoroutine(CutWireAfterExplanation());

        while (!DisarmPin.CurrentState && !DetonatePin.CurrentState)
        {
            yield return null;
        }

        // The indicator swap and sound happen only on disarm. A detonation leaves the indicators
        // as they were.
        if (DisarmPin.CurrentState)
        {
            GetComponent<AudioSource>().PlayOneShot(DisarmClip);
            DisarmedPin.SetState(true);
            ArmedPin.SetState(false);
        }

        // If both pins are high in the same frame, DisarmPin wins, so the result is a win.
        winLoseCallback(DisarmPin.CurrentState ? WinLoseState.Win : WinLoseState.Lose);
    }

    private IEnumerator CutWireAfterExplanation()
    {
        // The wire cannot be cut for the first two seconds and during the three dialogue lines.
        // Cutting is enabled only after the last line finishes.
        Wire.Cutable = false;
        yield return new WaitForSeconds(2f);
        yield return
            MainUI.Instance.FBIGuyDialogBox.Say("This is strange, there doesn't seem to be a way to DISARM this bomb...",
                loc: MainUI.DialogBoxLocation.Right);
        yield return
            MainUI.Instance.FBIGuyDialogBox.Say("Wait, I think you can cut one of those wires!",
                loc: MainUI.DialogBoxLocation.Center);
        yield return
            MainUI.Instance.FBIGuyDialogBox.Say("Be careful, cut the wrong wire and we're toast!",
                loc: MainUI.DialogBoxLocation.Center);

        Wire.Cutable = true;
    }
}
