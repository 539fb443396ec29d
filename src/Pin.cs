/*
 * Junction with one input and any number of serialized outgoing connections: it stores the last
 * state it received and passes that state on unchanged to each connected target. Its own transform
 * serves as the single input connector and as every output connector.
 */
using UnityEngine;

public sealed class Pin : CircuitElement {
  [SerializeField]
  OutConnection[] _Outgoings;

  public bool CurrentState {
    get; private set;
  }

  public override Transform[] InputConnectors {
    get { return new Transform[] { GetComponent<Transform>() }; }
  }
  public override Transform[] OutputConnectors {
    get {
      // One entry per outgoing connection, each filled with the pin's own transform.
      var tr = new Transform[_Outgoings.Length];
      tr.Fill(GetComponent<Transform>());
      return tr;
    }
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

  /// <summary>
  /// Forwards on every call with no change check, unlike PartBase parts; targets left null are
  /// skipped.
  /// </summary>
  public override void ProcessInputState( InputState aInputState ) {
    CurrentState = aInputState.State;
    foreach( var outgoing in _Outgoings ) {
      if( outgoing.Target != null )
        outgoing.Target.ProcessInputState( new InputState {
          Input = this,
          ConnectorIndex = outgoing.ConnectorIndex,
          State = aInputState.State
        } );
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }
}
