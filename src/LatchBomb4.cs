using UnityEngine;
using System.Collections;

public class LatchBomb4 : GameScriptBehaviour {

    public Circuit Board;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    /// <summary>
    /// This just sets heartbeats on and yields once.
    /// </summary>
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;
        yield return null;

    }
}
