/*
 * Toggle part whose output is on only when its stored state and its single input are both on.
 * Clicks flip the state while interaction is allowed, which swaps the on and off meshes and fires
 * the matching on or off event.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.Events;

public class Switch : PartBase {
  [SerializeField]
  protected Transform _InputConnector;
  [SerializeField]
  protected Transform _OutputConnector;

  [SerializeField]
  bool _State;
  [SerializeField]
  GameObject _OnMesh;
  [SerializeField]
  GameObject _OffMesh;

  [SerializeField]
  UnityEvent _SwitchedOnEvent;
  [SerializeField]
  UnityEvent _SwitchedOffEvent;

  public bool State {
    get { return _State; }
  }

  public override Transform[] InputConnectors {
    get { return new[] { _InputConnector }; }
  }
  public override Transform[] OutputConnectors {
    get { return new[] { _OutputConnector }; }
  }
  public override int NumInputs {
    get { return 1; }
  }

  protected override bool ComputeOutputState() {
    return _State && LastInputStates.First().State;
  }

  public void Flip() {
    // Flip always changes the state, so the shake always follows a real toggle.
    SetState( !_State );

    CameraShakeManager.Instance.CameraPushIn();
  }

  /// <summary>
  /// Setting the current value again skips meshes and events; the output is recomputed only when
  /// the next input arrives.
  /// </summary>
  public void SetState( bool newState ) {
    if( _State != newState ) {
      _State = newState;
      _OnMesh.SetActive( _State );
      _OffMesh.SetActive( !_State );

      if( _State && _SwitchedOnEvent != null ) {
        _SwitchedOnEvent.Invoke();
      }
      else if (!_State && _SwitchedOffEvent != null)
      {
        _SwitchedOffEvent.Invoke();
      }
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }

  protected override void OnValidate() {
    base.OnValidate();

    // Editor preview of the serialized state.
    _OnMesh.SetActive( _State );
    _OffMesh.SetActive(!_State);
  }

  void OnMouseDown() {
    if( MetaGame.Instance.PlayerCanInteract ) {
      Flip();
    }
  }
}
