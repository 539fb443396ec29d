/*
 * A pass-through element with one input and one output that forwards each incoming signal state
 * unchanged to a single stored target connection. Its connector positions come from its
 * neighbours: the input from the source output that CircuitryEditorUtils.FindOutgoing finds for
 * connector 0, and the output from the target's input.
 */
using UnityEngine;

public class DirectLinkBase : CircuitElement {
	[SerializeField] private OutConnection _Outgoing;

	public OutConnection Outgoing
	{
		get { return _Outgoing; }
	}

	public override Transform[] InputConnectors
	{
		get
		{
			var source = CircuitryEditorUtils.FindOutgoing(new OutConnection(this, 0));
			// The input connector is the source element's output connector at the index the lookup
			// returns.
			return new Transform[] { source.Target.OutputConnectors[source.ConnectorIndex] };
		}
	}

	public override Transform[] OutputConnectors
	{
		get
		{
			if(_Outgoing.Target.InputConnectors.Length <= _Outgoing.ConnectorIndex)
			{
				// Logs the element names, the stored index and the target's connector count when
				// the index is past the target's input connectors.
				Debug.Log("\"" + name + "\" out target at index " + _Outgoing.ConnectorIndex + " is \""+_Outgoing.Target.name+"\" has " + _Outgoing.Target.InputConnectors.Length + " out connector(s)");
			}

			return new Transform[] { _Outgoing.Target.InputConnectors[_Outgoing.ConnectorIndex] };
		}
	}

	public override int NumInputs
	{
		get { return 1; }
	}

	public override int NumOutputs
	{
		get { return 1; }
	}

	public override OutConnection[] Outgoings
	{
		get
		{
			// With no target the element reports no outgoing connections.
			if (_Outgoing.Target != null) {
				return new[] { _Outgoing };
			}
			return new OutConnection[0];

		}
	}

	public override void ProcessInputState(InputState aInputState)
	{
		// Re-tags the signal as coming from this element at the target's connector index, keeping
		// only the incoming state.
		_Outgoing.Target.ProcessInputState(new InputState
			{
				Input = this,
				ConnectorIndex = _Outgoing.ConnectorIndex,
				State = aInputState.State
			});
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{
		}
	}
}
