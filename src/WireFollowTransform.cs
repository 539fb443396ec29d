using UnityEngine;

/// <summary>
/// Makes an object follow a target transform, and forces its parent SegmentsBuilder to be updated to keep up.
/// </summary>
public class WireFollowTransform : MonoBehaviour
{
	[SerializeField]
	private Transform _Target;

	private SegmentsBuilder _ParentWire;

	/// <summary>
	/// Called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		_ParentWire = GetComponentInParent<SegmentsBuilder>();
	}
	
	/// <summary>
	///  Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>
	private void Start() 
	{
		transform.position = _Target.position;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update() 
	{
		transform.position = _Target.position;
		_ParentWire.UpdateSegments();
	}
}
