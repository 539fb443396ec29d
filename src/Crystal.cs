/*
 * Divides a pulse train: it counts ticks in which its input was high and raises its output, with a
 * sound, each time the count reaches _Divider. ComputeOutputState only records the input and
 * returns the output decided at the previous end of tick. OnEndOfTick, hooked to the circuit's
 * EndOfTick event, advances the counter and decides the next output.
 */
using UnityEngine;
using System.Linq;

public sealed class Crystal : PartBase {
	[SerializeField] private Transform _InputConnector;
	[SerializeField] private Transform _OutputConnector;
	[SerializeField] private int _Offset;

	[SerializeField] private int _Divider = 10;

	private int _Counter;
	private int _LastCountedTick;
	private int _LastTickOverflow;
	private bool _LastInputState;
	private bool _OutputState;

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
		// Stores the input for OnEndOfTick; the returned value is the one set at the previous end
		// of tick.
		_LastInputState = LastInputStates.First().State;
		return _OutputState;
	}

	private void OnEndOfTick() {
		_OutputState = false;

		// _LastCountedTick keeps a second end-of-tick call with the same TickCount from counting
		// twice.
		if (_LastInputState && _LastCountedTick != Circuit.TickCount) {
			_Counter++;
			_LastCountedTick = Circuit.TickCount;

			if (_Counter >= _Divider) {
				_LastTickOverflow = Circuit.TickCount;
				_Counter = 0;
			}
		}

		// Output goes high only in the tick where the overflow happened and while the input is
		// high: with _Divider 10 and _Offset 0, the tenth counted tick makes _Counter 10, records
		// the overflow and resets to 0.
		if (_LastInputState && _LastTickOverflow == Circuit.TickCount) {
			_OutputState = true;
			GetComponent<AudioSource> ().Play ();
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
			// The offset shifts the phase: _Offset 3 with _Divider 10 overflows after 7 counted
			// ticks.
			_Counter = _Offset;
		}
	}
}
