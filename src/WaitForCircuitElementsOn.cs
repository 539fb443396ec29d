using UnityEngine;

/// <summary>
/// Waits for a list of circuit elements to be on or micro-on to call the given Unity Event.  
/// Optionally after a given delay.  
/// </summary>
public class WaitForCircuitElementsOn : MonoBehaviour 
{
	[SerializeField]
	private CircuitElement[] _CircuitElements;                  // Which Circuit Elements to wait for

	[SerializeField]
	private float _Delay;                                       // Once all elements are on, how long to wait before calling the Unity Event

	[SerializeField]
	private bool _PulseIsOk;                                    // Whether to count micro-ons

	[SerializeField]
	private UnityEngine.Events.UnityEvent _AllElementsOnEvent 
		= new UnityEngine.Events.UnityEvent();                  // What to call when all elements are on
	
	/// <summary>
	/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>
	private void Start() 
	{
	}
}
