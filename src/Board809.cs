/*
 * Turns on the board's heartbeats and checks every frame until the three switches reach the
 * defusing pattern or the detonator fires. It then calls the callback once with the result.
 */
using System;
using System.Collections;
using UnityEngine;

public class Board809 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated

    public Switch Switch1;
    public Switch Switch2;
    public Switch Switch3;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        // Only this exact pattern counts: Switch1 on, Switch2 off and Switch3 off. For example,
        // all three on is not defused.
        get { return Switch1.State && !Switch2.State && !Switch3.State; }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // If both conditions become true in the same frame, detonation is checked first, so it
        // counts as a loss.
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
