/*
 * A second oscillator lesson with the same flow as the first. Outside capture mode it highlights
 * the crystal, shows three messages, waits for the switch to be on, pauses 1.5 seconds and reports
 * a win. Trace current display is left as it is.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToPulseGenerator2 : GameScriptBehaviour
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

        if (!MetaGame.Instance.CaptureMode) {
	        CrystalSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Of course, not all oscillators are the same",
	        	"Next >>");
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Sometimes it is also called an oscillator, or a clock.",
	        	"Next >>");
	        
	        // Unlike the first lesson, this message gets no condition. The polling loop below is
	        // the only check on the switch before continuing.
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Go ahead, give it some current!",
	        	"Ok");

	        CrystalSquare.Hide();
	        
	        while (!Switch.State) {
	            yield return null;
	        }

	        yield return new WaitForSeconds(1.5f);
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Great, let's look at a couple other components then!",
	        	"Next >>");
	        
	        winLoseCallback(WinLoseState.Win);
        }
    }
}
