/*
 * Introduces the timer, with trace currents always shown. Outside capture mode a sequence of
 * messages moves highlight squares across the timer, its power, clock and output pins, and the
 * crystal. The script then waits until the buzzer sounds and reports a win. Each Hide before the
 * next Show keeps only the squares for the current message visible.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToTimer : GameScriptBehaviour
{
    public Circuit Board;
    public Buzzer Buzzer;
    public Crystal Crystal;
    public Timer Timer;
    public RotarySwitchIn ClockSwitch;
    public Trace[] Traces;
    public TutorialSquare CrystalSquare;
    public TutorialSquare TimerSquare;
    public TutorialSquare TimerPowerSquare;
    public TutorialSquare TimerClockSquare;
    public TutorialSquare TimerOutputSquare;
    public RectTransform CrystalMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
    	Board.Heartbeats = true;

        Traces.ForEach((t) => { t.ShowCurrent = true; });
        
        // In capture mode everything below is skipped, leaving traces shown and no result
        // reported.
        if (!MetaGame.Instance.CaptureMode) {
	        TimerSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"The next component we will look at is the TIMER.",
	        	"Next >>");

	        TimerSquare.Hide();
	        TimerPowerSquare.Show();
	        TimerClockSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"The TIMER will count down every time it receives current.",
	        	"Next >>");

	        TimerPowerSquare.Hide();
	        TimerClockSquare.Hide();
	        TimerOutputSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"When the counter reaches 0, it will supply current to its output pin.",
	        	"Next >>");

	        // The crystal and the clock pin stay highlighted together for the next two messages
	        // and are hidden before the player's turn.
	        TimerOutputSquare.Hide();
	        CrystalSquare.Show();
	        TimerClockSquare.Show();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Obviously, right now it counts down every second.",
	        	"Next >>");
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"But if you supply constant current to the CLK pin, the timer will count down extremely fast!",
	        	"Next >>");

	        CrystalSquare.Hide();
	        TimerClockSquare.Hide();
	        
	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Give it a try! Make the buzzer go off!",
	        	"Ok", () => Buzzer.OutputState);
	        
	        // This polls once per frame until Buzzer.OutputState is true. Only the buzzer is
	        // checked, so any way of making it sound lets the script continue.
	        while (!Buzzer.OutputState) {
	            yield return null;
	        }

	        yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker,
	        	"Click here to continue.",
	        	"Ok");

	        winLoseCallback(WinLoseState.Win);
        }
    }
}
