using System;
using System.Collections;
using UnityEngine;

public class ClockBomb2 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated
    public Timer Timer;  // The "Clock" for this board - When the timer's output is HIGH we are defused.

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        // Disarmed as soon as the timer output goes high, polled once per frame.
        while (!Timer.OutputState && !Detonator.Detonated)
        {
            yield return null;
        }

        // Detonation is checked first, so a same-frame timer high still loses.
        if (Detonator.Detonated)
        {
            winLoseCallback(WinLoseState.Lose);
        }
        else
        {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
