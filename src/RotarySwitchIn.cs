/*
 * Two-input selector part whose output copies the cached state of the currently selected input
 * connector. Each click moves the selection through as many positions as there are state meshes,
 * shows the matching mesh and raises a flipped event.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.Events;

public sealed class RotarySwitchIn : PartBase {
  [SerializeField]
  Transform[] _InputConnectors;
  [SerializeField]
  Transform _OutputConnector;
  [SerializeField]
  int _SelectedInput = 0;
  [SerializeField]
  GameObject[] _StateMeshes;

  [SerializeField]
  UnityEvent _FlippedEvent;

  public override Transform[] InputConnectors {
    get { return _InputConnectors; }
  }
  public override Transform[] OutputConnectors {
    get { return new[] { _OutputConnector }; }
  }
  public override int NumInputs {
    get { return 2; }
  }

  public int SelectedInput { get { return _SelectedInput; } }

  protected override bool ComputeOutputState() {
    // Matches the cache by ConnectorIndex rather than by array position.
    return LastInputStates.FirstOrDefault( i => i.ConnectorIndex == _SelectedInput ).State;
  }

  public void Flip() {
    int newState = _SelectedInput + 1;
    // Wraps to 0 after the last mesh; with 2 meshes, 1 becomes 0.
    if( newState == _StateMeshes.Length ) newState = 0;

    CameraShakeManager.Instance.CameraTwist();
    SelectInput( newState );
  }

  public void SelectInput( int inputIndex ) {
    // Reselecting the current index does nothing; a change does not recompute the output, which
    // follows on the next processed input.
    if( _SelectedInput != inputIndex ) {
      _SelectedInput = inputIndex;
      foreach (var child in _StateMeshes)
      {
        child.SetActive(false);
      }
      _StateMeshes[_SelectedInput].SetActive(true);

      if( _FlippedEvent != null ) _FlippedEvent.Invoke();
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }

  protected override void OnValidate() {
    base.OnValidate();

    foreach (var child in _StateMeshes)
    {
      child.SetActive(false);
    }
    _StateMeshes[_SelectedInput].SetActive(true);
  }

  void OnMouseDown()
  {
    if (MetaGame.Instance.PlayerCanInteract)
    {
      Flip();
    }
  }
}
