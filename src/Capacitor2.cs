/*
 * Starts the board's heartbeats and hands the win/lose decision to the detonation box. Alongside
 * that wait, it runs a second coroutine that may offer a speed-up hint.
 */
using System;
using System.Collections;
using UnityEngine;

public class Capacitor2 : GameScriptBehaviour
{
    public Circuit Board;
    public Switch Switch;
    public Accumulator FirstCapacitor;

    public DetonationBox DetonationBox;

    public TutorialSquare SpeedUpButtonBox;
    public RectTransform SpeedUpTutorialMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true;

        // Not awaited, so the hint runs alongside the detonation wait below.
        StartCoroutine(SpeedupButtonTutorialCr());
        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);

        // Hides the tutorial box once the level ends, in case the hint coroutine still has it
        // open.
        MainUI.Instance.TutorialBox.Hide();
    }

    private IEnumerator SpeedupButtonTutorialCr()
    {
        // Waits until the switch is off and the first capacitor has no lit bars left.
        while (Switch.State || FirstCapacitor.LitBarCount > 0)
        {
            yield return null;
        }

        // The hint appears only when more than 30 seconds remain and the box has not detonated.
        // For example, with 25 seconds left, nothing is shown.
        if (DetonationBox.Seconds > 30 && DetonationBox.CurrentState != global::DetonationBox.State.Detonated)
        {
            DisplayFastForward = true;
            MainUI.Instance.LevelMenuAppear(true);
            SpeedUpButtonBox.Show();

            // The modal's condition is Board.FastForward, tied to pressing the speed-up button.
            yield return MainUI.Instance.TutorialBox.ShowModal(SpeedUpTutorialMarker,
                "You got it! But this is going to take a while... Use the \"I'm Done!\" button to speed up time and see if you made it!",
                "Ok", () => Board.FastForward);

            SpeedUpButtonBox.Hide();
        }
    }
}
