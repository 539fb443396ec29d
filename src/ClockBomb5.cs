/*
 * Turns on the board's heartbeats and checks every frame until the four switches match the
 * defusing pattern or the detonator fires, then reports win or loss.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb5 : GameScriptBehaviour
{
    public Circuit Board;
    public Detonator Detonator;

    public Switch Sw1;
    public Switch Sw2;
    public Switch Sw3;
    public Switch Sw4;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        get
        {
            // Sw1 must be off and Sw2, Sw3 and Sw4 on. For example, all four on does not defuse.
            return !Sw1.State && Sw2.State && Sw3.State && Sw4.State;
        }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // Detonation takes priority when both conditions hold at once.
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
