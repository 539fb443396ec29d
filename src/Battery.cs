/*
 * A power source with no inputs and one output, whose output state is always on.
 */
using UnityEngine;

public sealed class Battery : PartBase
{
	[SerializeField]
	private Transform _OutputConnector;

	public override Transform[] InputConnectors
	{
		get { return new RectTransform[0]; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new[]{_OutputConnector}; }
	}

	public override int NumInputs
	{
		get { return 0; }
	}

	protected override bool ComputeOutputState ()
	{
		return true;
	}

	void OnSignalTriggered()
	{
		// The circuit's per-tick signal pass calls this, so ProcessInputState runs once per tick
		// even though the battery has no inputs of its own.
		ProcessInputState(default(InputState));
	}

	void OnEnable()
	{
		if (Application.isPlaying)
			Circuit.SignalTriggered += OnSignalTriggered;
	}

	void OnDisable()
	{
		// The Circuit null check lets unsubscribing pass when no board is found.
		if (Application.isPlaying && Circuit != null)
			Circuit.SignalTriggered -= OnSignalTriggered;
	}

	protected override void Start ()
	{
		base.Start ();
	}
}
