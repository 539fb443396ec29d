using System;
using System.Collections;
using UnityEngine;

public class ClockBomb3 : GameScriptBehaviour
{
    public Circuit Board;  // This board
    public Detonator Detonator;  // Board we will use to count down / indicate when we've detonated
    public RotarySwitchIn InSwitch1;  // INPUT: Power -  DEFEAT CONDITION: Select 1
    public RotarySwitchIn InSwitch2;  // INPUT: Ground - DEFEAT CONDITION: Select 0
    public RotarySwitchOut OutSwitch;  // OUTPUT: Buffer - DEFEAT CONDITION: Select 0

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused
    {
        // Input switch 1 on position 1, input switch 2 on 0 and the output switch on 0; only
        // selector positions are read.
        get { return InSwitch1.SelectedInput == 1 && InSwitch2.SelectedInput == 0 && OutSwitch.SelectedOutput == 0; }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        while (!Defused && !Detonator.Detonated)
        {
            yield return null;
        }

        // Detonation is checked first, so if both hold on the same frame the player loses.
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
