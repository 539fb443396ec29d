/*
 * Enables the board's heartbeats and returns after one frame. winLoseCallback is never called, so
 * this script reports no result itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class EdgeBomb3 : GameScriptBehaviour
{
    public Circuit Board;  // This board

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        yield return null;
    }
}
