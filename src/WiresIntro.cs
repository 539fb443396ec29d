/*
 * A tutorial script that guides the player through cutting the board's wires. The coroutine starts
 * the heartbeats, shows a series of modal messages, and turns the current display and the wire
 * highlight on and off along the way. It then waits until every wire is cut and reports a win.
 * RunScript starts it and hands back the coroutine so the caller can wait on it.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class WiresIntro : GameScriptBehaviour
{
	public Circuit        Board;
	public Wire[]         Wires;
	public TutorialSquare WireBox;
	public RectTransform  BottomMarker;
	public Trace[]        Traces;

	public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
	{
		return StartCoroutine(RunScriptCr(winLoseCallback));
	}

	IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
	{
		// Current is hidden for the opening message and shown once the wires are introduced.
		Traces.ForEach(t => t.ShowCurrent = false);

		Board.Heartbeats = true;
		yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, 
			"Sometimes you'll see boards with WIRES!", "Next >>");

		WireBox.Show();
		Traces.ForEach(t => t.ShowCurrent = true);

		yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, 
			"WIRES work just like traces, they allow the current to flow from one " +
			"component to another.", "Next >>");

		yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, 
			"However, small wires like these can be cut.", "Next >>");

		// The skip condition closes this message by itself once every wire is cut.
		yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, 
			"Go ahead, turn all four LEDS off!", "Ok", skipCondition : () =>
				Wires.All(w => w.IsCut));

		WireBox.Hide();
		// Waits for the rest of the cuts if the player dismissed the message first.
		while (Wires.Any(w => !w.IsCut))
			yield return null;

		// The one-second pause lets the player see every LED go dark before the final message.
		yield return new WaitForSeconds(1);

		Traces.ForEach(t => t.ShowCurrent = false);

		yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, 
			"Excellent, but remember, just because you CAN cut a wire, " +
			"doesn't mean you always should, especially because you can not un-cut " +
			"a wire.", "Next >>");

		winLoseCallback(WinLoseState.Win);
	}
}
