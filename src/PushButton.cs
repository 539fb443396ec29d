/*
 * Momentary button part: its output is on when the single input is on and the button is held or
 * was pressed at any point since the last circuit tick. Mouse down and mouse up call PushDown and
 * Release while the game allows interaction; these set IsPushed, switch among the on,
 * on-without-power and off meshes, fire UnityEvents and shake the camera. At each end of tick the
 * pressed-since flag clears and the meshes are refreshed against the latest input.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.Events;

public sealed class PushButton : PartBase {
  [SerializeField]
  Transform _InputConnector;
  [SerializeField]
  Transform _OutputConnector;
  [SerializeField]
  GameObject _OnMesh;
  [SerializeField]
  GameObject _OnNoPowerMesh;
  [SerializeField]
  GameObject _OffMesh;

  [SerializeField]
  UnityEvent _SwitchedOnEvent;
  [SerializeField]
  UnityEvent _SwitchedOffEvent;

  /// <summary>
  /// Holds a press so that a click shorter than one tick still turns the output on for that tick.
  /// </summary>
  private bool _wasPushedSinceLastTick;

  public bool IsPushed {
    get; private set;
  }

  public override Transform[] InputConnectors {
    get {
      return new[] { _InputConnector };
    }
  }
  public override Transform[] OutputConnectors {
    get { // UNITY: RectTransform can't be serialized :(
      return new[] { _OutputConnector };
    }
  }
  public override int NumInputs {
    get { return 1; }
  }

  protected override bool ComputeOutputState() {
    // Example: pressed and released within one tick with the input on gives true until OnEndOfTick
    // clears the latch.
    return (_wasPushedSinceLastTick || IsPushed) && LastInputStates.First().State;
  }

  private void OnEndOfTick() {
    // Clearing here limits a quick click to the current tick; reapplying the held state refreshes
    // the meshes if power changed.
    _wasPushedSinceLastTick = false;
    SetButtonState( IsPushed );
  }

  public void PushDown() {
    _wasPushedSinceLastTick = true;
    // Events and shake fire only on the change to pushed; repeated calls only renew the latch.
    if( !IsPushed ) {
      SetButtonState( true );

      if( _SwitchedOnEvent != null ) _SwitchedOnEvent.Invoke();
      CameraShakeManager.Instance.CameraPushButtonIn();
    }
  }

  public void Release() {
    if( IsPushed ) {
      SetButtonState( false );

      if( _SwitchedOffEvent != null ) _SwitchedOffEvent.Invoke();
      CameraShakeManager.Instance.CameraPushButtonOut();
    }
  }

  public void SetButtonState( bool newPushedState ) {
      IsPushed = newPushedState;
      // Pushed with a powered input shows the on mesh, pushed without power shows the no-power
      // mesh, and released shows the off mesh.
      if( IsPushed )
        if( LastInputStates.First().State ) {
          _OnMesh.SetActive( true );
          _OffMesh.SetActive( false );
          _OnNoPowerMesh.SetActive( false );
        } else {
          _OnMesh.SetActive( false );
          _OffMesh.SetActive( false );
          _OnNoPowerMesh.SetActive( true );
        } else {
        _OnMesh.SetActive( false );
        _OffMesh.SetActive( true );
        _OnNoPowerMesh.SetActive( false );
      }
  }

  /// <summary>
  /// Subscribes to the static tick only in play mode; OnDisable removes the handler, so disabled
  /// buttons stop getting ticks.
  /// </summary>
  void OnEnable() {
    if( Application.isPlaying ) {
      Circuit.EndOfTick += OnEndOfTick;
    }
  }

  void OnDisable() {
    if( Application.isPlaying ) {
      Circuit.EndOfTick -= OnEndOfTick;
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }

  protected override void OnValidate() {
    base.OnValidate();

    // In the editor the no-power mesh is always hidden and the on and off meshes follow IsPushed.
    _OnMesh.SetActive( IsPushed );
    _OffMesh.SetActive( !IsPushed );
	_OnNoPowerMesh.SetActive( false );
  }

  void OnMouseDown() {
    if( MetaGame.Instance.PlayerCanInteract ) {
      PushDown();
    }
  }

  void OnMouseUp() {
    if( MetaGame.Instance.PlayerCanInteract ) {
      Release();
    }
  }
}
