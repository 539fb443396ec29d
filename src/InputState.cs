/// <summary>
/// A signal arriving at an element: who sent it, at which input connector, and its value. A
/// struct, so the default is a false signal from nobody at connector 0.
/// </summary>
public struct InputState
{
	public CircuitElement Input;
	public int ConnectorIndex;
	public bool State;
}
