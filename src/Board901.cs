/*
 * Turns on the board's heartbeats and waits frame by frame until the timer AND gate's input on
 * connector 1 is off or the detonator fires. It then reports a win or a loss once.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class Board901 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated

    public AndGate TimerAndGate;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        get
        {
            // Until the gate has recorded any inputs, LastInputStates is null and this stays
            // false. After that, it is true when the input on connector 1 has no current.
            return TimerAndGate.LastInputStates != null && !TimerAndGate.LastInputStates.FirstOrDefault(s => s.ConnectorIndex == 1).State;
        }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // Detonation is checked first, so a frame where both are true counts as a loss.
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
