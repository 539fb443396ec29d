/*
 * Runs a bomb timer as a state machine in Update, driven by Led parts it watches: a power Led
 * (unless self-powered), a detonate Led and a set of disarm Leds. It has no inputs, and its single
 * output goes high on detonation. SignalTriggered events make the base recompute that output. The
 * timer counts down whole seconds, beeping faster in the last _FastBeepDuration seconds, and
 * WaitUntilDisarmedOrDetonated reports the outcome once counting has started.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public sealed class DetonationBox : PartBase {
	public enum State {
		Off,
		CountingDown,
		CountingDown_LastSeconds,
		Detonated,
		Disarmed,
		Dying_WaitingForTick,
		Dying_WaitingForDeath
	}

	[SerializeField] private bool _SelfPowered = false;
	[SerializeField] private Led _PowerLed = null;
	[SerializeField] private Led[] _DisarmLeds = null;
	[SerializeField] private Led _DetonateLed = null;
	[SerializeField] private TextMesh _Timer = null;
	[SerializeField] int _Duration = 60;
	[SerializeField] int _FastBeepDuration = 5;
	[SerializeField] private AudioClip _PowerUp = null;
	[SerializeField] private AudioClip _Beep = null;
	[SerializeField] private AudioClip _DisarmBeep = null;
	[SerializeField] private AudioClip _TurnOffBeeps = null;

	[SerializeField] private Transform _OutputConnector;

	private Animator _Animator;
	private AudioSource _AudioSource;
	private State _State;
	private bool _OutputState;
	private float _TimeToNextTick;
	private int _Seconds;
	private int _FastBeepIndex;

	public State CurrentState {
		get {
			return _State;
		}
	}

	public int Seconds {
		get {
			return _Seconds;
		}
	}

	public override Transform[] InputConnectors {
		get {
			return new Transform[] { }; // no inputs
		}
	}

	public override Transform[] OutputConnectors {
		get {
			return new Transform[] { _OutputConnector };
		}
	}

	public override int NumInputs {
		get {
			return 0; // no inputs
		}
	}

	protected override bool ComputeOutputState() {
		return _OutputState;
	}

	private void OnEnable() {
		if (Application.isPlaying)
			Circuit.SignalTriggered += ForceComputeOutputState;
	}

	private void OnDisable() {
		if (Application.isPlaying && Circuit != null)
			Circuit.SignalTriggered -= ForceComputeOutputState;
	}

	protected override void Start() {
		base.Start();

		if (Application.isPlaying) {
			if (MetaGame.Instance != null
				&& MetaGame.Instance.LongTimers) {
				// With long timers on, a 60 second duration becomes 300 seconds.
				_Duration *= 5;
			}

			_Animator = GetComponent<Animator>();
			_AudioSource = GetComponent<AudioSource>();
			_OutputState = false;

			base.Start();

			var timeSpan = TimeSpan.FromSeconds(_Duration);
			// Shows minutes and seconds with two digits each, so 90 seconds shows 01:30.
			_Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");

			_TimeToNextTick = 1.0f;
			_Seconds = _Duration;
		}
	}

	private void Update() {
		var circuit = Circuit;
		// Nothing advances unless the circuit exists and reports heartbeats; fast forward makes
		// every timer run ten times faster.
		if (circuit != null && circuit.Heartbeats) {
			float dt = Time.deltaTime;
			if (circuit.FastForward) {
				dt *= 10.0f;
			}

			switch (_State) {
			case State.Off:
				// Leaves Off only when self-powered or when the power Led is lit.
				if (_SelfPowered || _PowerLed.OutputState) {
					_Animator.SetBool("Power", true);
					_Animator.SetBool("Armed", true);
					_AudioSource.PlayOneShot(_PowerUp);

					_State = State.CountingDown;
				}

				break;

			case State.CountingDown:
			case State.CountingDown_LastSeconds:
				_TimeToNextTick -= dt;

				if (_TimeToNextTick <= 0.0f) {
					float delay = 1.0f;

					// Beeps per second grow by one for each second below _FastBeepDuration: with
					// _FastBeepDuration 5, at 5 seconds each beep waits 1/5 s and the fifth beep
					// takes the count to 4, where the spacing becomes 1/6 s.
					int totalFastNumBeeps = (_FastBeepDuration - _Seconds) + 5;

					if (_State == State.CountingDown) {
						_Seconds--;

						delay = 1.0f;

						// The first fast delay uses the count computed before the decrement: going
						// from 6 to 5 with _FastBeepDuration 5 gives 4, so 0.25 s.
						if (_Seconds <= _FastBeepDuration) {
							delay = 1.0f / totalFastNumBeeps;
							_State = State.CountingDown_LastSeconds;
							_FastBeepIndex = 0;
						}
					}
					else {
						delay = 1.0f / totalFastNumBeeps;
						_FastBeepIndex++;

						if (_FastBeepIndex == totalFastNumBeeps) {
							_Seconds--;
							_FastBeepIndex = 0;
						}
					}

					var timeSpan = TimeSpan.FromSeconds(_Seconds);
					_Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");

					// Reaching zero detonates without a beep; otherwise the delay is added to the
					// remainder, so any overshoot of dt carries into the next wait.
					if (_Seconds <= 0) {
						_OutputState = true;
						_State = State.Detonated;
					}
					else {
						// Beeps play when there is no MetaGame, or when it is not in capture mode
						// and timer effects are on.
						if(MetaGame.Instance == null || (!MetaGame.Instance.CaptureMode && MetaGame.Instance.TimerFX)) {
							_AudioSource.PlayOneShot (_Beep);
						}
						_TimeToNextTick += delay;
					}
				}

				// Checked every counting frame in this order: power loss, then the detonate Led,
				// then all disarm Leds lit. Power loss does not stop the timer at once; it goes
				// through the two dying states first.
				if (!_SelfPowered && !_PowerLed.OutputState) {
					_Animator.SetBool("Power", false);
					_State = State.Dying_WaitingForTick;
				}
				else if (_DetonateLed.OutputState) {
					_OutputState = true;
					_State = State.Detonated;
				}
				else if (_DisarmLeds.All(l => l.OutputState)) {
					_Animator.SetBool("Armed", false);
					_AudioSource.PlayOneShot(_DisarmBeep);

					_State = State.Disarmed;
				}
				break;

			case State.Detonated:
				break;

			case State.Disarmed:
				// A disarmed box can still detonate if the detonate Led lights, and it returns to
				// Off when power drops.
				if (!_SelfPowered && !_PowerLed.OutputState) {
					_Animator.SetBool("Power", false);
					_State = State.Off;
				}
				else if (_DetonateLed.OutputState) {
					_OutputState = true;
					_State = State.Detonated;
				}

				break;
			case State.Dying_WaitingForTick:
				_TimeToNextTick -= dt;
				if (_TimeToNextTick <= 0.0f) {
					// The dying path waits out the current tick and takes off one more second; if
					// that reaches zero the box detonates, otherwise it plays the turn-off sound
					// and waits one more second before Off.
					_Seconds--;
					if (_Seconds <= 0) {
						_OutputState = true;
						_State = State.Detonated;
					}
					else {
						_AudioSource.PlayOneShot(_TurnOffBeeps);

						var timeSpan = TimeSpan.FromSeconds(_Seconds);
						_Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");

						_TimeToNextTick += 1.0f;
						_State = State.Dying_WaitingForDeath;
					}
				}

				break;

			case State.Dying_WaitingForDeath:
				_TimeToNextTick -= dt;
				if (_TimeToNextTick <= 0.0f) {
					// _Seconds is not reset in Off, so restoring power resumes the countdown from
					// the remaining seconds.
					_State = State.Off;
				}

				break;

			default:
				throw new ArgumentOutOfRangeException();
			}
		}
	}

	public Coroutine WaitUntilDisarmedOrDetonated(Action<WinLoseState> winLoseAction) {
		return StartCoroutine(WaitUntilDisarmedOrDetonatedCr(winLoseAction));
	}

	/// <summary>
	/// Waits for CountingDown first, so being Off before arming is not a win; after that, Off or
	/// Disarmed is a win and Detonated a loss, checked once per frame.
	/// </summary>
	private IEnumerator WaitUntilDisarmedOrDetonatedCr(Action<WinLoseState> winLoseAction) {
		while (CurrentState != State.CountingDown) yield return null;

		var ret = WinLoseState.Lose;

		while (true) {
			var state = CurrentState;

			if (state == State.Off || state == State.Disarmed) {
				ret = WinLoseState.Win;
				break;
			}
			if (state == State.Detonated) {
				ret = WinLoseState.Lose;
				break;
			}

			yield return null;
		}

		winLoseAction(ret);
	}
}
