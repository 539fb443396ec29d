/*
 * Lets the player cut a wire by clicking it. The click becomes a camera ray, and the wire's
 * centerline segment nearest that ray is found. The original tube objects are then hidden and two
 * new tube pieces are built from the points on each side of the cut. OnMouseDown checks MetaGame's
 * interaction flag and the wire's IsCut and Cut() results, then runs CutWire, which passes point
 * lists through ApplyBend and GenerateMeshes to InstantiateTube. The mouse enter and exit handlers
 * drive the cutters cursor.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Holds two indices; the nested comparers sort ascending by one field each, by subtracting the
/// right value from the left.
/// </summary>
public struct MeshBookmark 
{
	public int VertIndex;
	public int TriIndex;
	
	public MeshBookmark(int aVertIndex, int aTriIndex) 
	{
		VertIndex = aVertIndex;
		TriIndex = aTriIndex;
	}
	
	public class VertComparer : System.Collections.Generic.IComparer<MeshBookmark> 
	{
		public int Compare(MeshBookmark aLHs, MeshBookmark aRHs) 
		{
			return aLHs.VertIndex - aRHs.VertIndex;
		}
	}
	
	public class TriComparer : System.Collections.Generic.IComparer<MeshBookmark> 
	{
		public int Compare(MeshBookmark aLHs, MeshBookmark aRHs) 
		{
			return aLHs.TriIndex - aRHs.TriIndex;
		}
	}
}

public class LiveWire : MonoBehaviour 
{
	public int StartIndex;
	public int EndIndex;

	/// <summary>
	/// True between an OnMouseEnter and an OnMouseExit that ran while interaction was allowed;
	/// OnDestroy uses it to remove the cutters cursor.
	/// </summary>
	private bool _MouseEnter = false;

	/// <summary>
	/// Returns true once both pieces are generated. Returns false, after a warning, when no segment
	/// passes the ray test or there is no outer tube. It works on local-space centerline points,
	/// taken from the inner tube when those exist.
	/// </summary>
	private static bool CutWire(Wire wire, int aStartIndex, int aEndIndex, float aInnerTubeStickOutRatio = 0.01f) 
	{
		bool isCut = false;
		SegmentsBuilder oFuncLine = wire.GetComponent<SegmentsBuilder>();
		Vector3[] lInitialVertices = (oFuncLine.GeneratedTubeInnerPoints != null) ?
			oFuncLine.GeneratedTubeInnerPoints :
				oFuncLine.GeneratedTubeOuterPoints;
		
		Ray lMouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		float lShortestDistanceToMouse = float.MaxValue;
		Vector3 lCutPointInWorldSpace = Vector3.zero;
		int lCloserMeshBookmarkIndex = 0;
		
		float lWireDiameter = oFuncLine.WireParameters.Diameter;
		float lHalfWireDiameter = 0.5f * lWireDiameter;
		
		// For each segment, the plane holding the mouse ray and the common perpendicular of ray
		// and segment meets the segment's line at its point of closest approach to the ray.
		for (int i = 0; i < lInitialVertices.Length - 1; ++i) 
		{
			Vector3 lWorldPtA = wire.transform.TransformPoint(lInitialVertices[i]);
			Vector3 lWorldPtB = wire.transform.TransformPoint(lInitialVertices[i + 1]);
			
			Vector3 lDelta = lWorldPtB - lWorldPtA;
			float lDeltaMag = lDelta.magnitude;
			lDelta = lDelta / lDeltaMag;
			Vector3 lPlaneUp = Vector3.Cross(lDelta, lMouseRay.direction);
			
			// Check intersection between mouse ray and plane defined by mouse ray and segment direction
			Plane lYZWirePlane = new Plane(lMouseRay.origin,
			                               lMouseRay.origin + lMouseRay.direction,
			                               lMouseRay.origin + lPlaneUp);
			
			// Define the line we're intersecting against, including tube caps
			Ray lLineSegment = new Ray(lWorldPtA - lHalfWireDiameter * lDelta, lDelta);
			
			float lBulgeCapScaledDist;
			// The line starts half a diameter before A, so distances 0 to diameter + length are
			// accepted. For example, diameter 0.2 and length 1 accept 0 to 1.2: 0 to 0.1 clamps to
			// A, 1.1 to 1.2 clamps to B, and values between are used as they are.
			if (lYZWirePlane.Raycast(lLineSegment, out lBulgeCapScaledDist) && lBulgeCapScaledDist <= lWireDiameter + lDeltaMag) 
			{
				Vector3 lHitLocation;
				if (lBulgeCapScaledDist <= lHalfWireDiameter) 
				{
					lHitLocation = lWorldPtA;
				}
				else if (lBulgeCapScaledDist >= lDeltaMag + lHalfWireDiameter) 
				{
					lHitLocation =  lWorldPtB;
				}
				else 
				{
					lHitLocation = lLineSegment.GetPoint(lBulgeCapScaledDist);
				}
				
				// This is the sine of the angle between the ray and the direction to the hit, so
				// the winner is closest to the cursor by angle, not world distance; ties keep the
				// earlier segment.
				float lDistanceToMouse = Vector3.Cross(lMouseRay.direction, Vector3.Normalize(lHitLocation - lMouseRay.origin)).magnitude;
				if (lDistanceToMouse < lShortestDistanceToMouse) 
				{
					lShortestDistanceToMouse = lDistanceToMouse;
					lCutPointInWorldSpace = lHitLocation;
					lCloserMeshBookmarkIndex = i;
				}
			}
		}
		
		if (lShortestDistanceToMouse == float.MaxValue) 
		{
			Debug.LogWarning("Couldn't cut wire " + wire.GetHierarchyName());
		}
		else 
		{
			Transform lBaseMeshTransform = oFuncLine.OuterTube;
			
			if (lBaseMeshTransform == null) 
			{
				Debug.LogWarning("No outer tube found when cutting wire " + wire.GetHierarchyName());
			}
			else 
			{
				// The original tubes are hidden rather than edited; the pieces built below replace
				// them.
				lBaseMeshTransform.gameObject.SetActive(false);
				Transform lInnerMeshTransform = oFuncLine.InnerTube;
				if (lInnerMeshTransform != null) 
				{
					lInnerMeshTransform.gameObject.SetActive(false);
				}
				Vector3 lCutPt = wire.transform.InverseTransformPoint(lCutPointInWorldSpace);
				int curveWayFlipMultiplier = Random.value > 0.5f ? -1 : 1;
				Vector3 lTwistAxis = curveWayFlipMultiplier * Camera.main.transform.forward;
				// For a hit past the first segment, directions from the hit vertex to vertices
				// about one diameter back and forward (or the ends, if nearer) show whether the
				// wire bends there.
				if (lCloserMeshBookmarkIndex > 0 && lCloserMeshBookmarkIndex < lInitialVertices.Length - 1) 
				{
					float lDivVertDist = 0;
					int lDivVertInd = lCloserMeshBookmarkIndex;
					while (lDivVertDist < lWireDiameter && lDivVertInd > 0) 
					{
						lDivVertInd--;
						lDivVertDist += Vector3.Distance(lInitialVertices[lDivVertInd], lInitialVertices[lDivVertInd + 1]);
					}
					
					Vector3 lDirA = Vector3.Normalize(lInitialVertices[lDivVertInd] - lInitialVertices[lCloserMeshBookmarkIndex]);
					
					lDivVertDist = 0;
					lDivVertInd = lCloserMeshBookmarkIndex;
					while (lDivVertDist < lWireDiameter && lDivVertInd < lInitialVertices.Length - 1) 
					{
						++lDivVertInd;
						lDivVertDist += Vector3.Distance(lInitialVertices[lDivVertInd], lInitialVertices[lDivVertInd - 1]);
					}
					
					Vector3 lDirB = Vector3.Normalize(lInitialVertices[lDivVertInd] - lInitialVertices[lCloserMeshBookmarkIndex]);
					
					// Within 10 degrees of straight the random side stands; otherwise the axis is
					// flipped so its z sign opposes the bend's cross product.
					if (Vector3.Angle(lDirA, lDirB) <= 170) 
					{
						Vector3 lCross = Vector3.Cross(-lDirA, lDirB);
						
						if (Mathf.Sign(lTwistAxis.z) == Mathf.Sign(lCross.z)) 
						{
							lTwistAxis = -lTwistAxis;
						}
					}
				}
				
				System.Collections.Generic.List<Vector3> lIntermediateWirePoints = new System.Collections.Generic.List<Vector3>();
				
				// First piece: vertices through the hit segment's start, then the cut point unless
				// it lies within 1% of a diameter of that vertex.
				lIntermediateWirePoints.AddRange(lInitialVertices.Take(lCloserMeshBookmarkIndex + 1));
				if (Vector3.Distance(lIntermediateWirePoints.Last(), lCutPt) > 0.01f * lWireDiameter) 
				{
					lIntermediateWirePoints.Add(lCutPt);
				}
				
				// Fewer than two points means the cut point sits on vertex 0 of the first segment;
				// the first two vertices then give the builders a segment.
				if (lIntermediateWirePoints.Count < 2) 
				{
					lIntermediateWirePoints.Clear();
					lIntermediateWirePoints.AddRange(lInitialVertices.Take(2));
					Debug.LogWarning("Using first 2 points for generating cut mesh 1");
				}
				
				ApplyBend(lIntermediateWirePoints, lTwistAxis);
				
				GenerateMeshes(oFuncLine, lBaseMeshTransform, lInnerMeshTransform, lIntermediateWirePoints, 1, aInnerTubeStickOutRatio);
				
				lIntermediateWirePoints.Clear();
				// Second piece: the cut point, unless it is within 1% of a diameter of the
				// segment's end vertex, then all later vertices.
				if (Vector3.Distance(lInitialVertices[lCloserMeshBookmarkIndex + 1], lCutPt) > 0.01f * lWireDiameter) 
				{
					lIntermediateWirePoints.Add(lCutPt);
				}
				lIntermediateWirePoints.AddRange(lInitialVertices.Skip(lCloserMeshBookmarkIndex + 1));
				
				if (lIntermediateWirePoints.Count < 2) 
				{
					lIntermediateWirePoints.Clear();
					lIntermediateWirePoints.AddRange(lInitialVertices.Skip(lInitialVertices.Length - 2));
					Debug.LogWarning("Using last 2 points for generating cut mesh 2");
				}
				
				// Reversed so the cut end comes last, as in the first piece, because ApplyBend and
				// GenerateMeshes both act on the last points.
				lIntermediateWirePoints.Reverse();
				ApplyBend(lIntermediateWirePoints, -lTwistAxis);
				
				GenerateMeshes(oFuncLine, lBaseMeshTransform, lInnerMeshTransform, lIntermediateWirePoints, 2, aInnerTubeStickOutRatio);
				isCut = true;
			}
		}
		
		return isCut;
	}
	
	// Curve the end of the wire a little to make sure it doesn't stick out of the camera
	static void ApplyBend(System.Collections.Generic.List<Vector3> aPts, Vector3 aRotAxis) 
	{
		// Step i rotates the points after index Count - 2 - i about that point by (15 - i) * 0.5
		// degrees, so turns pile up toward the end. With 16 or more points the last one turns 7.5
		// + 7 + ... + 0.5 = 60 degrees in total, and lengths are kept. Steps with a negative pivot
		// are skipped.
		int lSteps = 15;
		for (int i = 0; i < lSteps; ++i) 
		{
			float lRotAngle = (lSteps - i) * 0.5f;
			int lBendSourcePtIndex = aPts.Count - 2 - i; // a pt that has the right direction but is closer than the second point (somewhat arbitrary)
			if (lBendSourcePtIndex >= 0) 
			{
				Quaternion lTwist = Quaternion.AngleAxis(lRotAngle, aRotAxis);
				Vector3 lTwistCenter = aPts[lBendSourcePtIndex];
				for (int i2 = lBendSourcePtIndex + 1; i2 < aPts.Count; ++i2) 
				{
					aPts[i2] = lTwistCenter + (lTwist * (aPts[i2] - lTwistCenter));
				}
			}
		}
	}

	/// <summary>
	/// newPts needs at least two points; its last point is the cut end.
	/// </summary>
	static void GenerateMeshes(SegmentsBuilder builder, Transform transfOuter, Transform transfInner, System.Collections.Generic.List<Vector3> newPts, int meshNumber, float innerTubeStickOutRatio)
	{
		System.Collections.Generic.List<Vector3> portionToCutInner = newPts;
		if (builder.WireParameters.GenerateInnerTube)
		{
			// With an inner tube, the sheath leaves the first InnerVisibleLength of the path bare;
			// a path shorter than that gets no outer mesh.
			float targetLen = Mathf.Max(0, builder.WireParameters.InnerVisibleLength);
			float cL = 0;
			int ind = 0;
			do
			{
				ind++;
				cL += Vector3.Distance(newPts[ind - 1], newPts[ind]);
			}
			while (cL < targetLen && ind < newPts.Count - 1);
			
			if (cL >= targetLen)
			{
				float segDist = Vector3.Distance(newPts[ind - 1], newPts[ind]);
				// The walk overshoots by cL - targetLen, so the sheath starts that far back from
				// newPts[ind]. With unit segments and targetLen 1.5: ind 2, cL 2, ratio 0.5,
				// giving the second segment's midpoint.
				float ratio = (cL - targetLen) / segDist;
				Vector3 interp = newPts[ind] + ratio * (newPts[ind - 1] - newPts[ind]);
				
				portionToCutInner = new System.Collections.Generic.List<Vector3>();
				portionToCutInner.Add(interp);
				portionToCutInner.AddRange(newPts.Skip(ind));
			}
			else
			{
				portionToCutInner = null;
			}
		}
		
		if(portionToCutInner != null)
		{
			Mesh outerMesh = WireMeshBuilder.GenerateMesh(portionToCutInner,
			                                              builder.WireParameters.Diameter,
			                                              builder.WireParameters.NumDivisions,
			                                              false);
			InstantiateTube("OuterPart" + meshNumber,
			                outerMesh,
			                transfOuter.GetComponent<MeshRenderer>().sharedMaterial,
			                transfOuter.parent);
		}
		
		// The outer mesh is already built, so only the core is lengthened past the cut, by
		// innerTubeStickOutRatio diameters; this edits the caller's list.
		if (transfInner != null)
		{
			float extraInnerSegLen = innerTubeStickOutRatio * builder.WireParameters.Diameter;
			int extraPtInd = newPts.Count-1;
			newPts[extraPtInd] += extraInnerSegLen * Vector3.Normalize(newPts[extraPtInd] - newPts[extraPtInd-1]);
			
			Mesh innerMesh = WireMeshBuilder.GenerateMesh(
				newPts,
				builder.WireParameters.InnerDiameter,
				builder.WireParameters.NumDivisions, 
				false);
			InstantiateTube("InnerPart" + meshNumber, 
			                innerMesh,
			                transfInner.GetComponent<MeshRenderer>().sharedMaterial,
			                transfOuter.parent);
		}
	}

	static Transform InstantiateTube(string aTransfName, Mesh aMesh, Material aMat, Transform aParent) 
	{
		Transform TubePart = new GameObject(aTransfName).transform;
		// Passing false keeps an identity local transform, so mesh vertices are read in the
		// parent's space.
		TubePart.SetParent(aParent, false);
		TubePart.gameObject.AddComponent<MeshFilter>().mesh = aMesh;
		TubePart.gameObject.AddComponent<MeshRenderer>().sharedMaterial = aMat;
		return TubePart;
	}
	
	void OnMouseDown() 
	{
		// The checks short-circuit in order: Cut() runs only if interaction is allowed and the
		// wire isn't cut, and CutWire runs only after Cut() returned true.
		Wire wire = transform.GetComponentInParent<Wire>();

		if (MetaGame.Instance.PlayerCanInteract
			&& !wire.IsCut
			&& wire.Cut()
			&& CutWire(wire, StartIndex, EndIndex))
		{
			OnMouseExit();
			enabled = false;
		}
	}
	
	void OnMouseEnter()
	{
		if (MetaGame.Instance.PlayerCanInteract)
		{
			MetaGame.Instance.DisplayCuttersCursor();
			_MouseEnter = true;
		}
	}
	
	void OnMouseExit()
	{
		if (MetaGame.Instance.PlayerCanInteract)
		{
			MetaGame.Instance.StopDisplayCuttersCursor();
			_MouseEnter = false;
		}
	}
	
	void OnDestroy()
	{
		// Clears the cursor only if this object set it, and checks Instance for null first.
		if (_MouseEnter)
		{
			MetaGame metaGame = MetaGame.Instance;
			if (metaGame != null)
			{
				metaGame.StopDisplayCuttersCursor();
			}
		}
	}
}
