using System;

/// <summary>
/// How a SegmentsBuilder shapes its wire: the outer tube's size and roundness, and an optional
/// thinner inner tube that shows for InnerVisibleLength at each end.
/// </summary>
[Serializable]
public class WireParameters
{
	public float Diameter = 0.05f;
	public float InnerDiameter = 0.025f;
	public int NumDivisions = 10;
	public bool GenerateInnerTube = true;
	public float InnerVisibleLength = 0.05f;
}
