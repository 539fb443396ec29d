/*
 * A two-input AND gate whose output is on only when every input state is on.
 */
using System.Linq;
using UnityEngine;

public sealed class AndGate : PartBase
{
	[SerializeField]
	private Transform[] _InputConnectors;

	[SerializeField]
	private Transform _OutputConnector;

	public override Transform[] InputConnectors
	{
		get { return _InputConnectors; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new[]{_OutputConnector}; }
	}

	public override int NumInputs
	{
		get { return 2; }
	}

	protected override bool ComputeOutputState ()
	{
		// All returns true for an empty sequence, so no recorded inputs read as on.
		return LastInputStates.All(i => i.State);
	}

	protected override void Start()
	{
		base.Start();
	} 
}
