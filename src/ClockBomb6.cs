/*
 * Turns on the board's heartbeats and checks every frame until the right wires are cut or the
 * detonator fires. It then calls the callback once with the outcome.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb6 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated

    public Wire Wire1;
    public Wire Wire2;
    public Wire Wire3;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        // Wire1 and Wire2 must be cut while Wire3 stays intact. Once Wire3 is cut, this can never
        // become true.
        get { return Wire1.IsCut && Wire2.IsCut && !Wire3.IsCut; }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // Checked before the defused state, so a detonation in the same frame counts as a loss.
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
