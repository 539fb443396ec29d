/*
 * Introduces the flip-flop. Outside capture mode it highlights the component, shows three
 * messages, and waits for the output to go on and then off again. A two-second pause, a final
 * message and a win follow. In capture mode only the heartbeats are turned on and the coroutine
 * ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToFlipFlops : GameScriptBehaviour
{
    public Circuit Board;
    public FlipFlop FlipFlop;
    public TutorialSquare FFSquare;
    public RectTransform FFMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        if (!MetaGame.Instance.CaptureMode) {
            FFSquare.Show();
            
            yield return MainUI.Instance.TutorialBox.ShowModal(FFMarker,
            	"This component here is a FLIP-FLOP. It's like a remote-controlled SWITCH.",
            	"Next >>");
            
            yield return MainUI.Instance.TutorialBox.ShowModal(FFMarker,
            	"While powered, you can control the output by sending current to either input.",
            	"Next >>");
            
            yield return MainUI.Instance.TutorialBox.ShowModal(FFMarker,
            	"Give it a try, press the push buttons!",
            	"Ok", () => FlipFlop.OutputState);
            
            FFSquare.Hide();

            // The output must be seen on and then off, each loop polling once per frame. An output
            // that is already off when this point is reached still has to go on first.
            while (!FlipFlop.OutputState) {
                yield return null;
            }
            while (FlipFlop.OutputState) {
                yield return null;
            }

            yield return new WaitForSeconds(2f);
            
            yield return MainUI.Instance.TutorialBox.ShowModal(FFMarker,
            	"Click here when you're ready to continue.",
            	"Ok");

            winLoseCallback(WinLoseState.Win);
        }
    }
}
