/*
 * Runs a scripted tutorial on a circuit board. Modal messages and highlight squares explain
 * batteries, switches and buzzers. The script then waits for the player to turn the switch on and
 * back off before reporting a win. Trace currents are forced on and off around these steps, but
 * only when the global ShowCurrents setting is off, so a player who already sees currents is left
 * alone.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToCurrents : GameScriptBehaviour
{
    public Circuit Board;
    public Switch Switch;
    public Trace[] Traces;
    public TutorialSquare BatterySquare;
    public TutorialSquare SwitchSquare;
    public TutorialSquare BuzzerSquare;
    public RectTransform WelcomeMessageMarker;
    public RectTransform BottomMessageMarker;

    /// <summary>
    /// Starts the script as a coroutine on this behaviour. The returned Coroutine lets the caller
    /// wait for it; the result reaches the caller only through winLoseCallback.
    /// </summary>
    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker,
        	"Welcome to the Academy! Let's jump right in and review the basic of electronics!",
        	"Next >>");

        // Show all the currents at the beginning of this script...
        if (!MetaGame.Instance.ShowCurrents) {
        	Traces.ForEach((t) => { t.ShowCurrent = true; });
        }

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"Electrical current flows from circuit to circuit, like water.",
        	"Next >>");

        BatterySquare.Show();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"BATTERIES are current sources, they will always supply current to connected components.",
        	"Next >>");

        SwitchSquare.Show();
        BatterySquare.Hide();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"SWITCHES can control the flow of current.",
        	"Next >>");

        BuzzerSquare.Show();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"This SWITCH is preventing the current from reaching the BUZZER.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"Try flipping the SWITCH!",
        	"Ok", () => Switch.State);

        // Hide the traces until the switch is flipped on
        if (!MetaGame.Instance.ShowCurrents) {
        	// Currents are hidden while the player works the switch. They are shown again once it
        	// is on, after the half-second pause below, so their reappearance follows the flip.
        	Traces.ForEach((t) => { t.ShowCurrent = false; });
        }

        SwitchSquare.Hide();
        BuzzerSquare.Hide();

        // The same switch condition was handed to ShowModal. This loop still holds the script,
        // checking once per frame, until the switch is actually on.
        while (!Switch.State) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

       	if (!MetaGame.Instance.ShowCurrents) {
       		Traces.ForEach((t) => { t.ShowCurrent = true; });
       	}
       	
        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker,
        	"Great! The current now flows to the BUZZER, as you can painfully hear!",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker,
        	"Now turn the SWITCH off again so we can continue!",
        	"Ok", () => !Switch.State);

        // Currents are hidden again before the wait for the switch to go off, so they are not left
        // forced on after the tutorial.
        if (!MetaGame.Instance.ShowCurrents) {
        	Traces.ForEach((t) => { t.ShowCurrent = false; });
        }

        while (Switch.State) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // Heartbeats stop only after the switch is back off. Win is the only result this script
        // reports.
        Board.Heartbeats = false;
        winLoseCallback(WinLoseState.Win);
    }
}
