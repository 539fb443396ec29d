/*
 * Waits for the timer to start, then waits until it stops or the detonator fires. A detonation is
 * reported as a loss and any other stop as a win.
 */
using UnityEngine;
using System.Collections;

public class LoopBomb2 : GameScriptBehaviour {

    public Circuit Board;
    public Detonator Detonator;
    public Timer Timer;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        // Without this first wait, a timer that has not started yet would end the next loop at
        // once and report a win.
        while (!Timer.IsRunning) {
            yield return null;
        }

        while (Timer.IsRunning && !Detonator.Detonated) {
            yield return null;
        }

        // Detonation takes priority, so the timer stopping in the same frame still counts as a
        // loss.
        if (Detonator.Detonated)
            winLoseCallback(WinLoseState.Lose);
        else
            winLoseCallback(WinLoseState.Win);
    }
}
