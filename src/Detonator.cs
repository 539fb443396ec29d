/*
 * Models a detonator that sends a spark while both its power Led and its detonate Led are lit,
 * exposes the spark as its only output and records that a detonation happened. Update tracks
 * changes in the spark, and for a dud a change also starts or stops its sound. SignalTriggered
 * makes the base recompute the output, and WaitUntilDisarmedOrDetonated reports a win or a loss
 * once the detonator is powered.
 */
using UnityEngine;
using System.Collections;
using System;

public sealed class Detonator : PartBase {
	[SerializeField] private Led _PowerLed = null;
	[SerializeField] private Led _DetonateLed = null;
	[SerializeField] private Transform _OutputConnector = null;
	[SerializeField] private bool _Dud = false;

	private bool _SendSpark;
	private bool _Detonated;

	public bool Detonated {
		get {
			return _Detonated;
		}
	}

	public bool SendingSpark {
		get {
			return _DetonateLed.OutputState;
		}
	}

	public bool Powered {
		get {
			return _PowerLed.OutputState;
		}
	}

	public override Transform[] InputConnectors {
		get {
			return new Transform[] { }; // no inputs
		}
	}

	public override Transform[] OutputConnectors {
		get {
			return new Transform[] { _OutputConnector };
		}
	}

	public override int NumInputs {
		get {
			return 0; // no inputs
		}
	}

	private void Update() {
		var spark = _PowerLed.OutputState && _DetonateLed.OutputState;
		// The sound changes only when the spark changes and only in play mode; _SendSpark holds
		// the last seen value.
		if(Application.isPlaying && spark != _SendSpark) {
			_SendSpark = spark;
			if(_Dud) {
				if(_SendSpark) {
					GetComponent<AudioSource> ().Play ();
				} else {
					GetComponent<AudioSource> ().Stop ();
				}
			}
		}
		// Latches: once a spark is seen this stays true, even after power or the detonate Led goes
		// off.
		_Detonated = _Detonated || spark;
	}

	protected override bool ComputeOutputState() {
		return _SendSpark;
	}

	private void OnEnable() {
		if (Application.isPlaying)
			Circuit.SignalTriggered += ForceComputeOutputState;
	}

	private void OnDisable() {
		if (Application.isPlaying && Circuit != null)
			Circuit.SignalTriggered -= ForceComputeOutputState;
	}

	public Coroutine WaitUntilDisarmedOrDetonated(Action<WinLoseState> winLoseAction) {
		return StartCoroutine(WaitUntilDisarmedOrDetonatedCr(winLoseAction));
	}

	/// <summary>
	/// Detonation counts as a loss, and losing power first counts as a win.
	/// </summary>
	private IEnumerator WaitUntilDisarmedOrDetonatedCr(Action<WinLoseState> winLoseAction) {
		while (!Powered) yield return null;

		var ret = false;
		while (!ret) {
			// Yields before the first check, so the result comes no earlier than the frame after
			// power came on; if it is both detonated and unpowered, Detonated decides and a loss
			// is reported.
			yield return null;

			ret = Detonated || !Powered;
		}
		winLoseAction(Detonated ? WinLoseState.Lose : WinLoseState.Win);
	}
}
