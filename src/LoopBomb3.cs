/*
 * Sets the gates of a feedback loop to a fixed starting state and waits for the timer to start. It
 * then waits while a separate OR gate feeding the timer still outputs current. The outcome is read
 * from the detonator once that output drops. The gate presets and the AND recompute must come
 * first, so the loop begins in a known state.
 */
using UnityEngine;
using System.Collections;

public class LoopBomb3 : GameScriptBehaviour {

    public Circuit Board;
    public Detonator Detonator;
    public Timer Timer;
    public OrGate OrGate;
    public XORGate XORGate;
    public AndGate AndGate;
    public OrGate TimerORGate;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        // OR and AND inputs start high, and the XOR gets one low and one high input.
        OrGate.ForceLastInputState(0, true);
        OrGate.ForceLastInputState(1, true);
        AndGate.ForceLastInputState(0, true);
        AndGate.ForceLastInputState(1, true);
        XORGate.ForceLastInputState(0, false);
        XORGate.ForceLastInputState(1, true);
        AndGate.ForceComputeOutputState();

        while (!Timer.IsRunning) {
            yield return null;
        }

        // Unlike the other loop bombs, this wait ends on the timer's OR gate going low, not on
        // detonation.
        while (TimerORGate.OutputState) {
            yield return null;
        }

        // A detonation at any point before this check counts as a loss. Otherwise the result is a
        // win.
        if (Detonator.Detonated)
            winLoseCallback(WinLoseState.Lose);
        else
            winLoseCallback(WinLoseState.Win);
    }

}
