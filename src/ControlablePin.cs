/*
 * Acts as a circuit source with no inputs whose output is whatever was last passed to SetState. On
 * each circuit SignalTriggered event it runs the base input processing so the stored value is
 * recomputed and sent on.
 */
using UnityEngine;

public sealed class ControlablePin : PartBase {
	[SerializeField] private Transform _OutputConnector;
	[SerializeField] private bool _OutputState;

	public override Transform[] InputConnectors
	{
		get { return new RectTransform[] {}; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs
	{
		get { return 0; }
	}

	public void SetState(bool state) {
		// The new value is only stored here; it reaches the output on the next SignalTriggered
		// event.
		_OutputState = state;
	}

	protected override bool ComputeOutputState() {
		return _OutputState;
	}

	private void OnSignalTriggered() {
		ProcessInputState(new InputState()); // force evaluation and propagation of output state
	}

	private void OnEnable() {
		if (Application.isPlaying)
			Circuit.SignalTriggered += OnSignalTriggered;
	}

	private void OnDisable() {
		// Circuit is checked so that disabling without a circuit does not throw when
		// unsubscribing.
		if (Application.isPlaying && Circuit != null)
			Circuit.SignalTriggered -= OnSignalTriggered;
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{

		}
	}
}
