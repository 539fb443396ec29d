/*
 * A lamp part that passes its single input straight to its output and shows it by swapping on and
 * off meshes; DetonationBox and Detonator read its OutputState. On EndOfTick it compares the
 * output with the last shown value and, only on a change, updates the meshes and invokes the
 * rising or falling edge event.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Events;

public sealed class Led : PartBase {
	[SerializeField] private Transform _InputConnector;
	[SerializeField] private Transform _OutputConnector;
	[SerializeField] private GameObject _OnMesh;
	[SerializeField] private GameObject _OffMesh;
	[SerializeField] private UnityEvent _RisingEdgeEvent;
	[SerializeField] private UnityEvent _FallingEdgeEvent;

	private bool _lastOutputState;

	public override Transform[] InputConnectors {
		get { return new[] { _InputConnector }; }
	}

	public override Transform[] OutputConnectors {
		// The output connector is optional; without one the Led reports no output connectors.
		get { return _OutputConnector != null ? new[] { _OutputConnector } : new RectTransform[] {}; }
	}

	public override int NumInputs {
		get { return 1; }
	}

	protected override bool ComputeOutputState() {
		return LastInputStates.First().State;
	}

	private void OnEndOfTick () {
		// _lastOutputState starts false, so an Led that stays low from the start neither sets its
		// meshes nor fires a falling edge until it first goes high.
		if (_lastOutputState != OutputState) {
			_lastOutputState = OutputState;

			_OnMesh.SetActive(OutputState);
			_OffMesh.SetActive(!OutputState);

			if(OutputState) {
				if(_RisingEdgeEvent != null)
					_RisingEdgeEvent.Invoke();
			}
			else {
				if(_FallingEdgeEvent != null)
					_FallingEdgeEvent.Invoke();
			}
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
