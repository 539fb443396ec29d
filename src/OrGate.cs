/*
 * A two-input gate whose output is high when any input state it holds is high.
 */
using UnityEngine;
using System.Linq;

public sealed class OrGate : PartBase {
	[SerializeField] private Transform[] _InputConnectors;
	[SerializeField] private Transform _OutputConnector;

	public override Transform[] InputConnectors
	{
		get { return _InputConnectors; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs {
		get { return 2; }
	}

	protected override bool ComputeOutputState() {
		// Any over no input states is false, so the output stays low until some input reports
		// high.
		return LastInputStates.Any(i => i.State);
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{

		}
	}
}
