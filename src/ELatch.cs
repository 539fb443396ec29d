/*
 * A latching Switch with set, reset and data inputs at connector indices 0, 1 and 2.
 * ComputeOutputState records the three inputs and returns the output decided at the previous end
 * of tick. OnEndOfTick then updates the switch state through SetState and sets the output to that
 * state AND the data input.
 */
using UnityEngine;
using System.Linq;

public sealed class ELatch : Switch {
	[SerializeField] private Transform _SetConnector;
	[SerializeField] private Transform _ResetConnector;

	private bool _OutputState;
	private bool _LastSetState;
	private bool _LastResetState;
	private bool _LastInputState;

	public override Transform[] InputConnectors {
		get { return new[] { _SetConnector, _ResetConnector, _InputConnector }; }
	}

	public override Transform[] OutputConnectors {
		get { return new[] { _OutputConnector }; }
	}

	public override int NumInputs {
		get { return 3; }
	}

	protected override bool ComputeOutputState() {
		// First throws if no held input state has the index, so all three connectors must have
		// reported.
		_LastSetState = LastInputStates.First(ist => ist.ConnectorIndex == 0).State;
		_LastResetState = LastInputStates.First(ist => ist.ConnectorIndex == 1).State;
		_LastInputState = LastInputStates.First(ist => ist.ConnectorIndex == 2).State;
		return _OutputState;
	}

	private void OnEndOfTick() {
		// Set wins when set and reset are both high; reset calls SetState only while the state is
		// on.
		if (_LastSetState)
			SetState(true);
		else if (_LastResetState && State)
			SetState(false);
		_OutputState = State && _LastInputState;
	}

	private void OnEnable() {
		if (Application.isPlaying)
			Circuit.EndOfTick += OnEndOfTick;
	}

	private void OnDisable() {
		if (Application.isPlaying)
			Circuit.EndOfTick -= OnEndOfTick;
	}
}
