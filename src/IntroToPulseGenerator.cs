/*
 * Introduces the pulse generator, with trace currents shown regardless of settings. Outside
 * capture mode the script highlights the crystal, explains it and waits until the switch is on. It
 * then lets 1.5 seconds pass, shows a closing message and reports a win. In capture mode it stops
 * after showing currents.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToPulseGenerator : GameScriptBehaviour
{
    public Circuit Board;
    public Crystal Crystal;
    public Switch Switch;
    public Trace[] Traces;
    public TutorialSquare CrystalSquare;
    public RectTransform CrystalMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        Traces.ForEach((t) => { t.ShowCurrent = true; });

        if (!MetaGame.Instance.CaptureMode) {
	        CrystalSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"This component here is a PULSE GENERATOR. While powered, it lets current go through for a short instant every second.",
	        	"Next >>");
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Sometimes it is also called an oscillator, or a clock.",
	        	"Next >>");
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Go ahead, give it some current!",
	        	"Ok", () => Switch.State);

	        CrystalSquare.Hide();
	        
	        // The switch condition was also handed to ShowModal. This loop still holds the script,
	        // checking once per frame, until Switch.State is true.
	        while (!Switch.State) {
	            yield return null;
	        }

	        yield return new WaitForSeconds(1.5f);
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Pretty straight forward, right? Let's play with oscillators a little! Click here when you're ready.",
	        	"Next >>");
	        
	        winLoseCallback(WinLoseState.Win);
        }
    }
}
