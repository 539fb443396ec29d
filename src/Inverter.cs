/*
 * A one-input gate whose output is the inverse of the input state it last received.
 */
using UnityEngine;
using System.Linq;

public sealed class Inverter : PartBase {
	[SerializeField] private Transform _InputConnector;
	[SerializeField] private Transform _OutputConnector;

	public override Transform[] InputConnectors
	{
		get { return new Transform[] { _InputConnector }; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs {
		get { return 1; }
	}

	protected override bool ComputeOutputState() {
		// First throws if no input state is held, so the input must have reported before this
		// runs.
		return !LastInputStates.First().State;
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{

		}
	}
}
