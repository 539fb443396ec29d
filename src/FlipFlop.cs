/*
 * A clocked flip-flop with set, clock and reset inputs at connector indices 0, 1 and 2, shown by
 * swapping an on mesh and an off mesh. ComputeOutputState works out the next state but returns the
 * current one, so a change reaches the output one tick later. OnEndOfTick commits the next state
 * and, only on a change, plays a click and swaps the meshes; Start applies the configured starting
 * state.
 */
using UnityEngine;
using System.Linq;

public class FlipFlop : PartBase {
	[SerializeField] private Transform[] _InputConnectors;
	[SerializeField] private Transform _OutputConnector;
	[SerializeField] private GameObject _OnMesh;
	[SerializeField] private GameObject _OffMesh;
	[SerializeField] private bool _StartingOutputState;

	[SerializeField] private AudioClip _ClickSound;

	private bool _CurrentOutputState;
	private bool _NextOutputState;

	public override Transform[] InputConnectors
	{
		get { return _InputConnectors; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs
	{
		get { return 3; }
	}

	protected override bool ComputeOutputState() {
		var set = LastInputStates.First(ist => ist.ConnectorIndex == 0).State;
		var clock = LastInputStates.First(ist => ist.ConnectorIndex == 1).State;
		var reset = LastInputStates.First(ist => ist.ConnectorIndex == 2).State;
		// High only while set is high and reset low, and it needs the clock to turn on but not to
		// stay on: off with set on, clock on and reset off becomes on; clock going off keeps it
		// on; set going low turns it off.
		_NextOutputState = set && (_CurrentOutputState || clock) && !reset;
		return _CurrentOutputState;
	}

	private void OnEndOfTick() {
		if (_NextOutputState != _CurrentOutputState) {
			_CurrentOutputState = _NextOutputState;
			if (_CurrentOutputState) {
				// A change in either direction plays the same click.
				GetComponent<AudioSource>().PlayOneShot(_ClickSound);
				_OnMesh.SetActive(true);
				_OffMesh.SetActive(false);
			}
			else {
				GetComponent<AudioSource>().PlayOneShot(_ClickSound);
				_OnMesh.SetActive(false);
				_OffMesh.SetActive(true);
			}
		}
	}

	protected override void Start() {
		base.Start();
		// Sets the meshes to match the starting state without a click.
		_CurrentOutputState = _StartingOutputState;
		if (_CurrentOutputState) {
			_OnMesh.SetActive(true);
			_OffMesh.SetActive(false);
		}
		else {
			_OnMesh.SetActive(false);
			_OffMesh.SetActive(true);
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
}
