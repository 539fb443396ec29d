/*
 * Only turns board heartbeats on, waits one frame and ends; no message is shown and no result is
 * passed to winLoseCallback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToEdgeDetector : GameScriptBehaviour
{
    public Circuit Board;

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
