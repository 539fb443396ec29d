using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays a wire's tubes along a smooth curve through its control points: the children that hold
/// no mesh and no LiveWire, in sibling order. All points are in wire-local space. The inner tube
/// runs the whole path; the outer one stops InnerVisibleLength short of each end, so the inner
/// one shows there.
/// </summary>
public class SegmentsBuilder : MonoBehaviour
{
	public WireParameters WireParameters = new WireParameters();

	// Missing tubes are looked up by name, or made, on the first build.
	[SerializeField]
	private Transform _OuterTube;

	[SerializeField]
	private Transform _InnerTube;

	public Transform OuterTube
	{
		get { return _OuterTube; }
	}

	public Transform InnerTube
	{
		get { return _InnerTube; }
	}

	public Vector3[] GeneratedTubeOuterPoints
	{
		get; private set;
	}

	// Null without an inner tube.
	public Vector3[] GeneratedTubeInnerPoints
	{
		get; private set;
	}

	void Start()
	{
		UpdateSegments();
	}

	/// <summary>
	/// Rebuilds both tubes from where the control points are now; with fewer than two it does
	/// nothing.
	/// </summary>
	public void UpdateSegments()
	{
		var knots = new List<Vector3>();
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (child != _OuterTube && child != _InnerTube
				&& child.GetComponent<MeshFilter>() == null && child.GetComponent<LiveWire>() == null)
			{
				knots.Add(child.localPosition);
			}
		}
		if (knots.Count < 2)
		{
			return;
		}

		Vector3[] path = WireMeshBuilder.GeneratePoints(knots);

		_OuterTube = GetTube(_OuterTube, "OuterTube");
		if (WireParameters.GenerateInnerTube)
		{
			_InnerTube = GetTube(_InnerTube, "InnerTube");
			GeneratedTubeInnerPoints = path;
			GeneratedTubeOuterPoints = TrimEnds(path, Mathf.Max(0, WireParameters.InnerVisibleLength));
			_InnerTube.GetComponent<MeshFilter>().mesh = WireMeshBuilder.GenerateMesh(path,
				WireParameters.InnerDiameter, WireParameters.NumDivisions, false);
		}
		else
		{
			GeneratedTubeInnerPoints = null;
			GeneratedTubeOuterPoints = path;
		}

		// A path too short for the outer tube leaves only the inner one.
		_OuterTube.GetComponent<MeshFilter>().mesh = (GeneratedTubeOuterPoints == null) ? null :
			WireMeshBuilder.GenerateMesh(GeneratedTubeOuterPoints, WireParameters.Diameter, WireParameters.NumDivisions, false);
	}

	Transform GetTube(Transform aTube, string aName)
	{
		if (aTube == null)
		{
			aTube = transform.FindChild(aName);
		}
		if (aTube == null)
		{
			aTube = new GameObject(aName).transform;
			aTube.SetParent(transform, false);
			aTube.gameObject.AddComponent<MeshFilter>();
			aTube.gameObject.AddComponent<MeshRenderer>();
		}
		return aTube;
	}

	/// <summary>
	/// The path without aLength at each end, or null when it is not longer than twice aLength.
	/// </summary>
	static Vector3[] TrimEnds(Vector3[] aPoints, float aLength)
	{
		List<Vector3> trimmed = TrimStart(aPoints, aLength);
		if (trimmed == null)
		{
			return null;
		}
		trimmed.Reverse();
		trimmed = TrimStart(trimmed, aLength);
		if (trimmed == null)
		{
			return null;
		}
		trimmed.Reverse();
		return trimmed.ToArray();
	}

	static List<Vector3> TrimStart(IList<Vector3> aPoints, float aLength)
	{
		float run = 0;
		for (int i = 1; i < aPoints.Count; i++)
		{
			float segment = Vector3.Distance(aPoints[i - 1], aPoints[i]);
			if (run + segment > aLength)
			{
				// The new start lies on this segment, where the running length reaches aLength.
				var kept = new List<Vector3>();
				kept.Add(aPoints[i - 1] + ((aLength - run) / segment) * (aPoints[i] - aPoints[i - 1]));
				for (int j = i; j < aPoints.Count; j++)
				{
					kept.Add(aPoints[j]);
				}
				return kept;
			}
			run += segment;
		}
		return null;
	}
}
