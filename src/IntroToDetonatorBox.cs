/*
 * Runs the detonation-box tutorial. A series of modal messages, each paired with a highlight
 * square, explains the box's pins, and then the player must disarm it. The script polls the box
 * state each frame to decide Win or Lose. On a win it shows a closing message that depends on the
 * level's death count; on a loss it picks a DefeatMessage before reporting through the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Extensions;

public class IntroToDetonatorBox : GameScriptBehaviour
{
    public Circuit Board;
    public DetonationBox DetonationBox;
    public RectTransform BottomMarker;
    public RectTransform DetonatorMarker;
    public TutorialSquare LedsSquare;
    public TutorialSquare DetonateSquare;
    public TutorialSquare DisarmSquare;
    public TutorialSquare PowerSquare;
    public TutorialSquare BatterySquare;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

    	// The alarmed opening line appears only when the level's stats record no deaths, so a
    	// player retrying after dying skips it.
    	if (MetaGame.Instance.CurrentLevel.Stats.TotalDeaths == 0) {
	        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
	        	"Oh my god! What is this? It looks dangerous!",
	        	"Next >>");
    	}
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"This box is some kind of detonation controller.",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"You have to DISARM it before the timer runs out!",
        	"Next >>");
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"Don't worry though, there is plenty of time on the clock for us to go over how it works.",
        	"Next >>");

        LedsSquare.Show();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"Look! This device has four pins. One Power pin, one Detonate Pin, and two Disarm pins.",
        	"Next >>");

        LedsSquare.Hide();
        DetonateSquare.Show();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"Be careful! This Detonation Pin will trigger the bomb immediately!",
        	"Next >>");

        DetonateSquare.Hide();
        DisarmSquare.Show();
        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"To disarm it, you need to activate pin A AND pin B.",
        	"Next >>");

        DisarmSquare.Hide();
        PowerSquare.Show();

        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"You could also cut the power altogether, but that's not possible in this case...",
        	"Next >>");
        
        // PowerSquare stays shown while BatterySquare is added, so both are highlighted together
        // for the next message and hidden together after it.
        BatterySquare.Show();

        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"... because the power pin is connected directly to the battery!",
        	"Next >>");

        PowerSquare.Hide();
        BatterySquare.Hide();
        
        // The condition passed with this message checks for Disarmed only; the loop below accepts
        // other end states as well.
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker,
        	"Go ahead, try to disarm the bomb!",
        	"Ok", () => DetonationBox.CurrentState == DetonationBox.State.Disarmed);

        // This is only a starting value; every exit from the loop below assigns ret.
        var ret = WinLoseState.Lose;
        // Polls once per frame until the box is Off, Disarmed or Detonated; Off (power cut) counts
        // as a win too, as in the box's own WaitUntilDisarmedOrDetonated.
        while (true) {
            switch (DetonationBox.CurrentState) {
            case DetonationBox.State.Off:
            case DetonationBox.State.Disarmed:
                ret = WinLoseState.Win;
                goto end_wait;
            case DetonationBox.State.Detonated:
                ret = WinLoseState.Lose;
                goto end_wait;
            }
            yield return null;
        }
        end_wait:

       	if (ret == WinLoseState.Win) {
       		// A player with at least one recorded death gets a reminder about the detonate pin,
       		// and a player with none gets praise instead.
       		if (MetaGame.Instance.CurrentLevel.Stats.TotalDeaths > 0)
		        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker,
		        	"Good Job! Just remember to always check the detonate pin.",
		        	"Next >>");
		    else
		        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker,
		        	"Fantastic! You didn't fall in the trap, we all get to live!",
		        	"Next >>");
        } else if (DetonationBox.Seconds == 0) {
        	// Seconds at 0 is read as the timer running out. Any other loss, such as the detonate
        	// pin being triggered, gets the second message. DefeatMessage is set before the
        	// callback so it is in place when the loss is reported.
        	DefeatMessage = "Sorry, the timer expired... and you're dead!";
        } else {
        	DefeatMessage = "Sorry, I think you might have missed a switch...";
        }
        
        winLoseCallback(ret);
    }
}
