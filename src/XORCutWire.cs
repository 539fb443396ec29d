/*
 * A level script that starts the board's heartbeats and then waits on the detonation box, which is
 * given the win/lose callback and so reports the result itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class XORCutWire : GameScriptBehaviour
{
	public Circuit         Board;
	public DetonationBox   DetonationBox;

	public override Coroutine RunScript(Action<WinLoseState> winLoseCallback)
	{
		return StartCoroutine(RunScriptCr(winLoseCallback));
	}

	IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback)
	{
		Board.Heartbeats = true;
		yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);
	}
}
