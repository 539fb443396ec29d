/*
 * Turns on the board's heartbeats and waits until the timer output goes high or either of the two
 * detonators fires, then reports the result once.
 */
using System;
using System.Collections;
using UnityEngine;

public class DualDetonatorBomb : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator1;
    public Detonator Detonator2;

    public Timer Timer;  // The "Clock" for this board - When the timer's output is HIGH we are defused.

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Timer.OutputState && !Detonator1.Detonated && !Detonator2.Detonated)
        {
            yield return null;
        }

        // Either detonator firing means a loss, even if the timer went high in the same frame.
        if (Detonator1.Detonated || Detonator2.Detonated)
        {
            winLoseCallback(WinLoseState.Lose);
        }
        else
        {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
