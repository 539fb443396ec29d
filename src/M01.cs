/*
 * Turns on board heartbeats and hands the callback to the detonation box, which waits for disarm
 * or detonation and reports the result.
 */
using UnityEngine;
using System.Collections;

public class M01 : GameScriptBehaviour {

    public Circuit Board;
    public DetonationBox DetonationBox;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);

    }
}
