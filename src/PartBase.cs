/*
 * Base for parts with one output: each incoming InputState is cached by pin, the subclass's
 * ComputeOutputState turns the cache into one bool, and the result goes to the single serialized
 * outgoing connection. The result is sent on when the output changes, and also on the first input
 * of each new Circuit.TickCount, so the next element hears from this part in every tick in which
 * it receives input. ForceLastInputState and ForceComputeOutputState let callers seed inputs or
 * push the output outside that flow.
 */
using UnityEngine;

using System.Linq;

public abstract class PartBase : CircuitElement {
  [SerializeField]
  OutConnection _Outgoing;

  // These should really have get that initializes them if NULL, but they are never called in editor.
  public bool OutputState {
    get; protected set;
  }

  public InputState[] LastInputStates {
    get { return _LastInputStates; }
  }
  private InputState[] _LastInputStates;
  private int _lastProcessedTick;

  public override int NumOutputs {
    get { return 1; }
  }

  /// <summary>
  /// Builds the cache, sized by NumInputs, if no input has been processed yet; inputPin must be
  /// below NumInputs.
  /// </summary>
  public void ForceLastInputState( int inputPin, bool state ) {
    if( _LastInputStates == null ) {
      _LastInputStates = Enumerable
        .Range( 0, NumInputs )
        .Select( i => new InputState { ConnectorIndex = i } )
        .ToArray();
    }
    _LastInputStates[inputPin].State = state;
  }

  public override OutConnection[] Outgoings {
    get {
      // An unset Target reports no outgoing connections rather than one empty entry.
      if( _Outgoing.Target != null ) //Backwards Compatibility
        return new OutConnection[] { _Outgoing };
      return new OutConnection[] { };
    }
  }

  protected abstract bool ComputeOutputState();
  public override void ProcessInputState( InputState aInputState ) {
    var isFirstTickInputs = false;
    // The first input seen in a new tick forces forwarding even when the output is unchanged.
    if( _lastProcessedTick != Circuit.TickCount ) {
      _lastProcessedTick = Circuit.TickCount;
      isFirstTickInputs = true;
    }

    // Inputless components shouldn't record input state, which is not possible
    if( NumInputs > 0 ) {
      // In case exact setup has changed, for example force initialization inside editor
      if( _LastInputStates == null ) {
        _LastInputStates = Enumerable
          .Range( 0, NumInputs )
          .Select( i => new InputState { ConnectorIndex = i } )
          .ToArray();
      }
      // Stored by ConnectorIndex, so a later input on the same pin replaces the earlier one.
      _LastInputStates[aInputState.ConnectorIndex] = aInputState;
    }

    var oldOutputState = OutputState;

    // Must follow the caching above, since subclasses read LastInputStates here.
    var newState = ComputeOutputState();
    var stateChanged = isFirstTickInputs || newState != oldOutputState;
    OutputState = newState;

    if( _Outgoing.Target != null && stateChanged ) {
      _Outgoing.Target.ProcessInputState( new InputState {
        Input = this,
        ConnectorIndex = _Outgoing.ConnectorIndex,
        State = newState
      } );
    }
  }

  /// <summary>
  /// Recomputes and forwards on every call, with no change check and no tick bookkeeping.
  /// </summary>
  public void ForceComputeOutputState() {
    var newState = ComputeOutputState();
    OutputState = newState;

    if( _Outgoing.Target != null ) {
      _Outgoing.Target.ProcessInputState( new InputState {
        Input = this,
        ConnectorIndex = _Outgoing.ConnectorIndex,
        State = newState
      } );
    }
  }
}
