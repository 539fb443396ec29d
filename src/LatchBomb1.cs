/*
 * Turns on the board heartbeats, waits one frame, and ends without reporting any win or lose
 * result.
 */
using UnityEngine;
using System.Collections;

public class LatchBomb1 : GameScriptBehaviour {

    public Circuit Board;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        yield return null;

    }

}
