/*
 * One-input switch with several outputs: each incoming state is sent to every outgoing connection,
 * on only at the selected index and off at all the others. Each click moves the selection through
 * as many positions as there are state meshes and raises a flipped event. It derives straight from
 * CircuitElement, so it keeps no cached inputs or output state and forwards on every call.
 */
using UnityEngine;

using UnityEngine.Events;

public sealed class RotarySwitchOut : CircuitElement {
  [SerializeField]
  OutConnection[] _Outgoings;

  [SerializeField]
  Transform _InputConnector;
  [SerializeField]
  Transform[] _OutputConnectors;
  
  [SerializeField]
  int _SelectedOutput = 0;

  [SerializeField]
  GameObject[] _StateMeshes;

  [SerializeField]
  UnityEvent _FlippedEvent;

  public override Transform[] InputConnectors {
    get { return new[] { _InputConnector }; }
  }
  public override Transform[] OutputConnectors {
    get { return _OutputConnectors; }
  }
  public override int NumInputs {
    get { return 1; }
  }

  public override int NumOutputs {
    get { return _Outgoings.Length; }
  }
  public override OutConnection[] Outgoings {
    get {
      if( _Outgoings != null )
        return _Outgoings;
      return new OutConnection[] { };
    }
  }

  public int SelectedOutput { get { return _SelectedOutput; } }

  public override void ProcessInputState( InputState aInputState ) {
    // The loop index is compared with _SelectedOutput; with three outputs, selection 1 and the
    // input on, the targets get off, on, off.
    for( int outputIndex = 0; outputIndex < _Outgoings.Length; outputIndex++ ) {
      if( _Outgoings[outputIndex].Target != null )
        _Outgoings[outputIndex].Target.ProcessInputState( new InputState {
          Input = this,
          ConnectorIndex = _Outgoings[outputIndex].ConnectorIndex,
          State = outputIndex == _SelectedOutput && aInputState.State
        } );
    }
  }

  public void Flip() {
    int newState = _SelectedOutput + 1;
    // Wraps to 0 after the last mesh; with 3 meshes, 2 becomes 0.
    if( newState == _StateMeshes.Length ) newState = 0;

    CameraShakeManager.Instance.CameraTwist();
    SelectInput( newState );
  }

  /// <summary>
  /// Sets the output index despite its name; reselecting the same index is a no-op, and nothing is
  /// resent until the next input arrives.
  /// </summary>
  public void SelectInput( int outputIndex ) {
    if( _SelectedOutput != outputIndex ) {
      _SelectedOutput = outputIndex;
      foreach( var child in _StateMeshes )
        child.SetActive(false);
      _StateMeshes[_SelectedOutput].SetActive(true);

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

    // Editor validation shows only the mesh for the serialized selection.
    foreach (var child in _StateMeshes)
    {
      child.SetActive(false);
    }
    _StateMeshes[_SelectedOutput].SetActive(true);
  }

  void OnMouseDown()
  {
    if (MetaGame.Instance.PlayerCanInteract)
    {
      Flip();
    }
  }
}
