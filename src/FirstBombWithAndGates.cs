/*
 * Turns on the board's heartbeats and passes the callback to the detonation box's wait. That wait
 * alone decides the win or loss and ends on disarm or detonation.
 */
using System;
using System.Collections;
using UnityEngine;

public class FirstBombWithAndGates : GameScriptBehaviour
{
    public Circuit Board; // This board
    public DetonationBox Detonator; // Detonation box that triggers when current hits it

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        yield return Detonator.WaitUntilDisarmedOrDetonated(winLoseCallback);
    }
}
