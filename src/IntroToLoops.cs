/*
 * Teaches feedback loops. Outside capture mode it shows messages and highlights the looping
 * section. It then waits for the buzzer to turn on and afterwards to turn off, as the player uses
 * the two push buttons. A final message and a two-second pause come before the win. In capture
 * mode the script only turns heartbeats on.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToLoops : GameScriptBehaviour
{
    public Circuit Board;
    public Buzzer Buzzer;
    public TutorialSquare LoopbackSquare;
    public RectTransform TutorialMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;
        
        if (!MetaGame.Instance.CaptureMode) {
            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"Let's look at something new, which is NOT a component!",
            	"Next >>");
            
            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"This arrangement of gates right here is very special.",
            	"Next >>");
            
            LoopbackSquare.Show();

            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"If you look at this section here, you'll notice that it forms a loop.",
            	"Next >>");
            
            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"This causes the circuit to be able to \"remember\" its state.",
            	"Next >>");

            LoopbackSquare.Hide();
            
            // No condition is passed with this message; the buzzer check comes only from the
            // polling loops that follow.
            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"Go ahead and flick the top push button!",
            	"Next >>");

            // The buzzer must first go on, then off, each loop polling once per frame. A buzzer
            // that is already on when the first loop is reached passes straight through it.
            while (!Buzzer.OutputState) {
                yield return null;
            }

            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"Good, you see how the buzzer is staying on? Now try the bottom push button!",
            	"Next >>");

            while (Buzzer.OutputState) {
                yield return null;
            }

            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"This particular circuit is called a flip-flop.",
            	"Next >>");
            
            yield return MainUI.Instance.TutorialBox.ShowModal(TutorialMarker,
            	"Click here when you're ready to continue.",
            	"Ok");

            // Here the pause comes after the final message rather than before it, so the win is
            // reported two seconds after the click.
            yield return new WaitForSeconds(2f);

            winLoseCallback(WinLoseState.Win);
        }
    }
}
