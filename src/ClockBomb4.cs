/*
 * Turns on the board's heartbeats and checks every frame until the four rotary output switches and
 * two wires reach the defusing setup or the detonator fires. It then reports the result once.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb4 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated

    public RotarySwitchOut OutSwitch1;
    public RotarySwitchOut OutSwitch2;
    public RotarySwitchOut OutSwitch3;
    public RotarySwitchOut OutSwitch4;
    public Wire Wire1;
    public Wire Wire3;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        get
        {
            // All four switches must select output 1, and both Wire1 and Wire3 must still be
            // intact. Cutting either wire keeps this false, whatever the switches show.
            return OutSwitch1.SelectedOutput == 1
                   && OutSwitch2.SelectedOutput == 1
                   && OutSwitch3.SelectedOutput == 1
                   && OutSwitch4.SelectedOutput == 1
                   && !Wire1.IsCut && !Wire3.IsCut;
        }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // Detonation is checked first, so if both conditions hold in the same frame, it is a loss.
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
