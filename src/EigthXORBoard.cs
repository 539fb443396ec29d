using System;
using System.Collections;
using UnityEngine;

public class EigthXORBoard : GameScriptBehaviour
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

        // The detonation box gets the callback and decides win or lose; this script only starts
        // the board.
        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);
    }
}
