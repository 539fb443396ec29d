using System.Collections;
using System.Linq;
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
		StartCoroutine(WaitForAllOn());
	}

	/// <summary>
	/// Checks once a frame; with _PulseIsOk an element that was on at the end of a tick since the
	/// last check counts as on too.
	/// </summary>
	private IEnumerator WaitForAllOn()
	{
		var wasOn = new bool[_CircuitElements.Length];
		SimpleHandler recordPulses = () =>
		{
			for (int i = 0; i < _CircuitElements.Length; i++)
				wasOn[i] |= IsOn(_CircuitElements[i]);
		};
		var circuits = _CircuitElements.Select(e => e.Circuit).Distinct().ToArray();
		if (_PulseIsOk)
			foreach (var circuit in circuits)
				circuit.EndOfTick += recordPulses;

		var allOn = false;
		while (!allOn)
		{
			yield return null;
			allOn = true;
			for (int i = 0; i < _CircuitElements.Length; i++)
			{
				allOn &= wasOn[i] || IsOn(_CircuitElements[i]);
				wasOn[i] = false;
			}
		}

		foreach (var circuit in circuits)
			circuit.EndOfTick -= recordPulses;

		yield return new WaitForSeconds(_Delay);
		_AllElementsOnEvent.Invoke();
	}

	private static bool IsOn(CircuitElement element)
	{
		var pin = element as Pin;
		if (pin != null)
			return pin.CurrentState;
		var part = element as PartBase;
		return part != null && part.OutputState;
	}
}
