/*
 * Turns on board heartbeats and passes the callback to the detonation box, so the win or loss is
 * decided and reported there.
 */
using UnityEngine;
using System.Collections;

public class SecondBombWithAndGates : GameScriptBehaviour {

    public Circuit Board;
    public DetonationBox Detonator;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        yield return Detonator.WaitUntilDisarmedOrDetonated(winLoseCallback);

    }

}
