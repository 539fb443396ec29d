/*
 * Explains the latch through six modal messages. Meanwhile a second coroutine, started at the top
 * and not stopped here, drives ControlPin from a fixed on/off sequence. The main coroutine ends
 * one frame after the last message without calling winLoseCallback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToLatches : GameScriptBehaviour
{
    public Circuit Board;
    public TutorialSquare LoopbackSquare;
    public RectTransform TutorialMarker;
    public ControlablePin ControlPin;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        // This is started with StartCoroutine on this behaviour, so the signal keeps running after
        // RunScriptCr finishes, until the object is deactivated or destroyed.
        StartCoroutine(ControlPinSignal());
        
        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"This gray component is a LATCH",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"It has 4 pins, 3 inputs on the left, and 1 output on the right.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"When the LATCH pin is ON, then the output O matches the input I, as you can hear.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"But when the LATCH pin is turned OFF, the output stays in whichever state it last was.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"The output will maintain this value until the LATCH pin switches from 0 to 1 again.",
        	"Next >>");

        yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
        	"Give it a try, play with the SWITCHES and PUSHBUTTONs",
        	"Next >>");

        yield return null;
    }

    private IEnumerator ControlPinSignal()
    {
        // Each entry is applied to ControlPin for half a second. The 21 entries make a 10.5-second
        // cycle that the outer loop repeats indefinitely.
        var signal = new bool[] {
        	true,
        	false,
        	true,
        	true,
        	false,
        	true,
        	false,
        	false,
        	true,
        	true,
        	true,
        	false,
        	true,
        	false,
        	true,
        	false,
        	true,
        	true,
        	false,
        	true,
        	false
        };

        while (true) {
	        for (int i = 0; i < signal.Length; i++) {
	        	ControlPin.SetState(signal[i]);
	        	yield return new WaitForSeconds(0.5f);
	        }
	    }
    }
}
