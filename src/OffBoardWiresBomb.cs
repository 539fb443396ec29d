/*
 * Plays three dialog lines, waits until the timer stops running, pauses three seconds, confirms,
 * and reports a win. No loss path is checked here.
 */
using UnityEngine;
using System.Collections;

public class OffBoardWiresBomb : GameScriptBehaviour {

    public Circuit Board;
    public Timer Timer;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }
    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback) {

        Board.Heartbeats = true;

        yield return MainUI.Instance.FBIGuyDialogBox.Say("Oh crap what is this?");
        yield return MainUI.Instance.FBIGuyDialogBox.Say("This thing has a timer!");
        yield return MainUI.Instance.FBIGuyDialogBox.Say("Turn it off, turn it off!");

        // This polls every frame. A timer that is not running at this point passes straight
        // through.
        while (Timer.IsRunning)
            yield return null;
        // The three-second pause sits between the timer stopping and the confirmation line.
        yield return new WaitForSeconds(3f);
        yield return MainUI.Instance.FBIGuyDialogBox.Say("Good Job! I think it's off now.");

        winLoseCallback(WinLoseState.Win);
    }
}
