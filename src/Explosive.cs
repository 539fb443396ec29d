/*
 * A sink element with one input and no outputs that explodes once. ProcessInputState only stores
 * the latest input state. On each EndOfTick an Idle explosive that sees a high input switches to
 * Boom and invokes ExplodedEvent, and Boom never changes back.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class Explosive : CircuitElement {
	public enum BoomState {
		Idle,
		Boom
	}

	[SerializeField] private Transform _InputConnector;

	public UnityEvent ExplodedEvent = new UnityEvent();

	private bool _lastInputState;
	public BoomState State {get; private set;}

	public override int NumOutputs {
		get { return 0; }
	}

	public override OutConnection[] Outgoings {
		get { return new OutConnection[] { }; }
	}

	public override Transform[] InputConnectors {
		get { return new[] { _InputConnector }; }
	}

	public override Transform[] OutputConnectors {
		get { return new RectTransform[] {}; }
	}

	public override int NumInputs {
		get { return 1; }
	}

	public override void ProcessInputState(InputState aInputState) {
		// Only the last state received before the end of tick counts; a high that falls again
		// within one tick is not seen.
		_lastInputState = aInputState.State;
	}

	private void OnEndOfTick () {
		switch (State) {

		case BoomState.Idle:
			if(_lastInputState)
			{
				State = BoomState.Boom;

				if(ExplodedEvent != null)
					ExplodedEvent.Invoke();
			}
			break;

		case BoomState.Boom:
			break;
		}
	}

	private void OnEnable() {
		if (Application.isPlaying)
			Circuit.EndOfTick += OnEndOfTick;
	}

	private void OnDisable() {
		if (Application.isPlaying)
			Circuit.EndOfTick -= OnEndOfTick;
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{
		}
	}
}
