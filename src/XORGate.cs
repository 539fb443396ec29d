/*
 * Two-input exclusive-or part: the output is on when exactly one cached input is on.
 */
using UnityEngine;
using System.Linq;

public sealed class XORGate : PartBase {
  [SerializeField]
  Transform[] _InputConnectors;
  [SerializeField]
  Transform _OutputConnector;

  public override Transform[] InputConnectors {
    get { return _InputConnectors; }
  }
  public override Transform[] OutputConnectors {
    get { return new[] { _OutputConnector }; }
  }
  public override int NumInputs {
    get { return 2; }
  }

  protected override bool ComputeOutputState() {
    // Counts the inputs that are on: on and off gives 1, so true; both on gives 2, so false.
    return LastInputStates.Count(i => i.State) == 1;
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }
}
