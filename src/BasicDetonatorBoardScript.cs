using System;
using System.Collections;
using UnityEngine;

public class BasicDetonatorBoardScript : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public DetonationBox DetonationBox;  // Board we will use to count down / indicate when we've detonated

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        // The detonation box gets the callback and reports win or lose; this script never reports
        // on its own.
        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);

        // Heartbeats stop only after the outcome is known.
        Board.Heartbeats = false;
    }
}
