using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClockBomb : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated
    public Wire RedWire;  // The "Clock" for this board - if we cut this wire we are defused.

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        // Polled once per frame until the red wire is cut or the detonator fires.
        while (!Detonator.Detonated && !RedWire.IsCut)
        {
            yield return null;
        }

        // Detonation is checked first: a cut on the frame of detonation still loses.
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
