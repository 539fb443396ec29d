/*
 * Runs a tutorial where the player must disable the detonator while the timer keeps counting, then
 * wait for the timer to run out. Each step shows a modal and then polls the timer and detonator
 * every frame. If the player is slow, a hint follows. The closing message depends on whether
 * fast-forward was used. Capture mode skips everything, and no result is reported then.
 */
using UnityEngine;
using System.Collections;

public class IntroToTimer3 : GameScriptBehaviour {

    public Circuit Board;
    public Timer Timer;
    public Detonator Detonator;

    public RectTransform CrystalMarker;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        if (!MetaGame.Instance.CaptureMode) {

            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Sometimes you just can't stop the TIMER, but you can make sure nothing happens when it goes off.");
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "You just have to do what you think will prevent the explosion and wait it out!");

            // This is a grace threshold 15 below the current time left. For example, TimeLeft 40
            // gives a timeout of 25.
            var timeout = Timer.TimeLeft - 15;
            yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Go ahead, prevent the DETONATOR from triggering!", "Ok", () => !Detonator.Powered || Timer.TimeLeft < timeout);
            // The loop stops as soon as the detonator loses power or TimeLeft falls to the
            // threshold or below. With a threshold of 25, that is at TimeLeft 25 if the detonator
            // is still powered.
            while (Detonator.Powered && Timer.TimeLeft > timeout)
                yield return null;
            // Still being powered here means the grace period ran out. The hint is shown and the
            // script waits with no further limit.
            if (Detonator.Powered) {
                yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Try cutting the red cable.", "Ok", () => !Detonator.Powered);
                while (Detonator.Powered)
                    yield return null;
            }
            // The fast-forward prompt is only shown when at least 3 is left. Below that, the timer
            // is close enough to zero that the script just waits.
            if (Timer.TimeLeft >= 3)
                yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Great! Now use the \"I'm Done!\" button to wait it out!", "Ok", () => Board.FastForward);
            while (Timer.TimeLeft > 0)
                yield return null;
            // FastForward is read after the timer has reached zero, and it decides which closing
            // line is shown. Either way the result is a win.
            if (Board.FastForward) {
                yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "You got it! Let's get back to work!");
            }
            else {
                yield return MainUI.Instance.TutorialBox.ShowModal(CrystalMarker, "Let's continue, shall we?");
            }

            winLoseCallback(WinLoseState.Win);

        }
    }
}
