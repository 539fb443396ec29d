/*
 * Turns a rising input into an output that is high for one tick. ComputeOutputState passes the
 * input through only when both the previous tick's input and output were low, and OnEndOfTick, on
 * EndOfTick, rolls the current values into the previous ones.
 */
using UnityEngine;
using System.Linq;

public class EdgeDetector : PartBase {
	[SerializeField] private Transform _InputConnector;
	[SerializeField] private Transform _OutputConnector;

	private bool _PreviousInputState;
	private bool _PreviousOutputState;
	private bool _NextOutputState;

	public override Transform[] InputConnectors {
		get { return new Transform[] { _InputConnector }; }
	}

	public override Transform[] OutputConnectors {
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs {
		get { return 1; }
	}

	protected override bool ComputeOutputState() {
		var currentInputState = LastInputStates.First().State;

		var newOutputState = false;
		// E.g. input low then high: the first high tick outputs true; in the next tick the
		// previous input is high, so the output stays false until the input has been low for a
		// tick.
		if (!_PreviousInputState && !_PreviousOutputState)
		{
			newOutputState = currentInputState;
		}

		_NextOutputState = newOutputState;

		return newOutputState;
	}

	private void OnEndOfTick() {
		_PreviousOutputState = _NextOutputState;
		_PreviousInputState = LastInputStates.First().State;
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
