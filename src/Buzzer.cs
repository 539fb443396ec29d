/*
 * A one-input sink that copies its input to its output state and acts on changes once per tick.
 * OnEndOfTick compares the output with the last value it saw, then sets the animator's "Buzz" flag
 * and fires the rising or falling event. When the circuit stops its heartbeats, the buzz is turned
 * off.
 */
using System.Linq;
using UnityEngine;

public sealed class Buzzer : PartBase
{
	[SerializeField]
	private Transform _InputConnector;

	[SerializeField]
	private UnityEngine.Events.UnityEvent 
		_RisingEdgeEvent, _FallingEdgeEvent;

	[SerializeField]
	private Animator _BuzzerAnimator;

	/// <summary>
	/// Last output seen at end of tick, used to detect edges.
	/// </summary>
	private bool _lastOutputState;

	public override Transform[] InputConnectors
	{
		get { return new[]{_InputConnector}; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new RectTransform[0]; }
	}

	public override int NumInputs
	{
		get { return 1; }
	}

	protected override bool ComputeOutputState ()
	{
		return LastInputStates.First().State;
	}

	void OnEndOfTick()
	{
		// Acts only on a change, so a steady signal fires each event just once.
		if (_lastOutputState != OutputState)
		{
			_lastOutputState = OutputState;

			if (OutputState)
			{
				if (_BuzzerAnimator != null)
					_BuzzerAnimator.SetBool("Buzz", true);
				if (_RisingEdgeEvent != null)
					_RisingEdgeEvent.Invoke();
			}
			else
			{
				if (_BuzzerAnimator != null)
					_BuzzerAnimator.SetBool("Buzz", false);
				if (_FallingEdgeEvent != null)
					_FallingEdgeEvent.Invoke();
			}
		}
	}

	void OnEnable()
	{
		if (Application.isPlaying)
				Circuit.EndOfTick += OnEndOfTick;
	}

	void OnDisable()
	{
		if (Application.isPlaying)
				Circuit.EndOfTick -= OnEndOfTick;
	}

	protected override void Start ()
	{
		base.Start ();

		if (Application.isPlaying)
		{
			// Subscribed in Start rather than OnEnable, so the handler stays attached across
			// disable and enable.
			Circuit.OnDeactivateHeartbeats += OnDeactivateHeartbeats;
		}
	}

	private void OnDeactivateHeartbeats()
	{
		// Fires the falling event without checking whether the buzzer was on.
		if (_BuzzerAnimator != null)
			_BuzzerAnimator.SetBool("Buzz", false);
		
		if (_FallingEdgeEvent != null)
			_FallingEdgeEvent.Invoke();

	}
}
