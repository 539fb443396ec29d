/*
 * A timed part with no inputs that counts down, rings, and then turns its output on. Update
 * advances a small state machine from StandBy to Ringing after _Duration seconds, and from Ringing
 * to Boom after _RingDuration more, updating the display text. The output is on only in Boom while
 * the circuit's heartbeats run. SetConnectionError moves the phone to Disarmed, which stops that
 * progress.
 */
using System.Collections;
using UnityEngine;

public sealed class CellPhone : PartBase
{
	[SerializeField]
	private Transform _OutputConnector;
	
	[SerializeField]
	private TextMesh _DisplayText;

	[SerializeField]
	private AudioClip _Beep;

	private State _CurrentState;
	
	/// <summary>
	/// Seconds of standby before ringing; 300 means five minutes.
	/// </summary>
	[SerializeField]
	private int _Duration = 300;
	
	private float _StandbyTimer;
	
	[SerializeField]
	private int _RingDuration = 2;

	private float _RingingTimer;
	
	enum State
	{
		StandBy,
		Ringing,
		Disarmed,
		Boom
	}

	public override Transform[] InputConnectors
	{
		get
		{
			return new RectTransform[0];
		}
	}

	public override Transform[] OutputConnectors
	{
		get
		{
			return new[]{ _OutputConnector };
		}
	}

	public override int NumInputs
	{
		get
		{
			return 0;
		}
	}

	protected override bool ComputeOutputState ()
	{
		// Output is recomputed each tick, so it also drops if the heartbeats stop.
		return Circuit.Heartbeats && _CurrentState == State.Boom;
	}

	void OnEnable()
	{
		if (Application.isPlaying)
			Circuit.SignalTriggered += ForceComputeOutputState;
	}

	void OnDisable()
	{
		if (Application.isPlaying && Circuit != null)
			Circuit.SignalTriggered -= ForceComputeOutputState;
	}

	protected override void Start()
	{
		base.Start();

		if (Application.isPlaying)
		{
			_StandbyTimer = 0;
			_CurrentState = State.StandBy;
		}
	}
	
	void Update()
	{
		if (Application.isPlaying)
		{
			switch (_CurrentState)
			{
				case State.StandBy:
					// Counts real frame time, not circuit ticks, so FastForward does not speed it
					// up.
					_StandbyTimer += Time.deltaTime;
					if (_StandbyTimer >= _Duration)
					{
						_CurrentState = State.Ringing;
						_RingingTimer = 0;
						_DisplayText.text = "Incoming Call";
					}
					break;
				case State.Ringing:
					_RingingTimer += Time.deltaTime;
					if (_RingingTimer >= _RingDuration)
					{
						_CurrentState = State.Boom;
						_DisplayText.text = "Connected";
					}
					break;
				case State.Disarmed:
				// Disarmed and Boom are final: nothing in Update leaves them.
				case State.Boom:
				default:
					break;
			}
		}
	}

	/// <summary>
	/// A coroutine, so it does nothing unless started or yielded by the caller.
	/// </summary>
	public IEnumerator SetConnectionError()
	{
		yield return new WaitForSeconds(0.5f);
		GetComponent<AudioSource>().PlayOneShot(_Beep);
		
		// Disarming waits 0.5 seconds, so the phone can still move into Ringing or Boom during
		// that delay.
		_CurrentState = State.Disarmed;
		_DisplayText.text = "Device Error...";
		
		yield return new WaitForSeconds(2.0f);
		GetComponent<AudioSource>().PlayOneShot(_Beep);
		_DisplayText.text = "Device Lost...";
	}
}
