/*
 * Puts the gates of a feedback loop into a fixed starting state, then waits for either the timer
 * output or a detonation and reports the outcome. The preset inputs have to be in place before the
 * AND gate is recomputed, so its output matches them from the first frame.
 */
using UnityEngine;
using System.Collections;

public class LoopBomb1 : GameScriptBehaviour {

    public Circuit Board;
    public Detonator Detonator;
    public Timer Timer;
    public OrGate OrGate;
    public XORGate XORGate;
    public AndGate AndGate;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        // Both OR and AND inputs start high. The XOR gets one low and one high input.
        OrGate.ForceLastInputState(0, true);
        OrGate.ForceLastInputState(1, true);
        AndGate.ForceLastInputState(0, true);
        AndGate.ForceLastInputState(1, true);
        XORGate.ForceLastInputState(0, false);
        XORGate.ForceLastInputState(1, true);
        AndGate.ForceComputeOutputState();

        // The wait ends on whichever happens first, the timer's output or the detonation.
        while (!Timer.OutputState && !Detonator.Detonated) {
            yield return null;
        }

        // Detonation is checked first, so if both happen in the same frame the result is a loss.
        if (Detonator.Detonated)
            winLoseCallback(WinLoseState.Lose);
        else
            winLoseCallback(WinLoseState.Win);

    }
}
