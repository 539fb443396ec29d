/*
 * Introduces LEDs. It highlights the LED squares, turns the top-left switch on from code, and
 * waits until every LED in Leds reports its output on before reporting a win. Trace currents are
 * shown only for the explanation and hidden again before the wait; both steps are skipped when the
 * global ShowCurrents setting is on.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToLEDs : GameScriptBehaviour
{
    public Circuit Board;
    public Switch TopLeftSwitch;
    public Led[] Leds;
    public Trace[] Traces;
    public TutorialSquare[] LedSquares;
    public RectTransform BottomMessageMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        LedSquares.ForEach((ls) => { ls.Show(); });
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"LEDs are small lights that turn ON when current flows through them.",
        	"Next >>");

        // The script sets this switch on itself, so part of the circuit is live before the player
        // acts.
        TopLeftSwitch.SetState(true);
        if (!MetaGame.Instance.ShowCurrents) {
	        Traces.ForEach((t) => { t.ShowCurrent = true; });
        }

        LedSquares.ForEach((ls) => { ls.Hide(); });
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"They can help you quickly see the state of a connection.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"See if you can turn all the LEDs ON!",
        	"Ok", () => Leds.All(led => led.OutputState));

        if (!MetaGame.Instance.ShowCurrents) {
       		Traces.ForEach((t) => { t.ShowCurrent = false; });
        }

        // Any with the negated test is the same condition as All above. With an empty Leds array
        // it is false at once and the loop is skipped.
        while (Leds.Any(led => !led.OutputState)) {
            yield return null;
        }
        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker,
        	"Great, you're getting the hang of this!",
        	"Ok");
        
        winLoseCallback(WinLoseState.Win);
    }
}
