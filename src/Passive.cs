/*
 * A part with no inputs or connectors whose computed output is always false; PartBase skips input
 * caching for it because NumInputs is 0.
 */
using UnityEngine;

public class Passive : PartBase {
  public override Transform[] InputConnectors {
    get { return new Transform[] { }; }
  }
  public override Transform[] OutputConnectors {
    get { return new RectTransform[] { }; }
  }
  public override int NumInputs {
    get { return 0; }
  }

  protected override bool ComputeOutputState() {
    return false;
  }
}
