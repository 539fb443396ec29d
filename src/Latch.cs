/*
 * A latch with set, clock and reset inputs at connector indices 0, 1 and 2, whose output is
 * computed directly in ComputeOutputState rather than at end of tick. The on and off meshes follow
 * the reset input, not the output.
 */
using UnityEngine;
using System.Linq;

public class Latch : PartBase {
	[SerializeField] private Transform[] _InputConnectors;
	[SerializeField] private Transform _OutputConnector;
	[SerializeField] private GameObject _OnMesh;
	[SerializeField] private GameObject _OffMesh;

	private bool _CurrentOutputState;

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
		// While set is high, a high reset copies the clock to the output and a low reset holds the
		// previous OutputState; set low forces it low. E.g. set on, reset on, clock on gives on,
		// and then reset going off keeps it on even if the clock drops.
		_CurrentOutputState = set && (reset ? clock : OutputState);
		var retstate = _CurrentOutputState;
		if(reset) {
			_OnMesh.SetActive(true);
			_OffMesh.SetActive(false);
		}
		else {
			_OnMesh.SetActive(false);
			_OffMesh.SetActive(true);
		}

		return retstate;
	}

	private void OnEndOfTick() {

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
