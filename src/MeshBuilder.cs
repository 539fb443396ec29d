using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Collects vertices and indices and hands them over as a Mesh. The capacities are hints only:
/// the lists grow past them.
/// </summary>
public class MeshBuilder
{
    private readonly List<Vector3> _Vertices;
    private readonly List<Vector3> _Normals;
    private readonly List<Vector2> _Uvs;
    private readonly List<Vector2> _Uvs2;
    private readonly List<Color> _Colors;
    private readonly List<int> _Indices;
    private bool _HasUv2;

    public List<Vector3> Vertices
    {
        get { return _Vertices; }
    }

    /// <summary>
    /// The flags would have the builder work out normals or uvs itself instead of taking
    /// AddVert's. Every caller gives its own and passes false, so true is refused.
    /// </summary>
    public MeshBuilder(int aVertexCapacity, int aIndexCapacity, bool aCalculateNormals = false, bool aCalculateUvs = false)
    {
        if (aCalculateNormals || aCalculateUvs)
        {
            throw new NotSupportedException("MeshBuilder only takes the normals and uvs given to AddVert");
        }
        aVertexCapacity = Math.Max(0, aVertexCapacity);
        _Vertices = new List<Vector3>(aVertexCapacity);
        _Normals = new List<Vector3>(aVertexCapacity);
        _Uvs = new List<Vector2>(aVertexCapacity);
        _Uvs2 = new List<Vector2>(aVertexCapacity);
        _Colors = new List<Color>(aVertexCapacity);
        _Indices = new List<int>(Math.Max(0, aIndexCapacity));
    }

    public void AddVert(Vector3 aPos, Vector3 aNormal, Vector2 aUv, Color aColour)
    {
        _Vertices.Add(aPos);
        _Normals.Add(aNormal);
        _Uvs.Add(aUv);
        _Uvs2.Add(Vector2.zero);
        _Colors.Add(aColour);
    }

    /// <summary>
    /// Once any vertex has a second uv set, the mesh gets one, with zero for vertices that had none.
    /// </summary>
    public void AddVert(Vector3 aPos, Vector3 aNormal, Vector2 aUv, Vector2 aUv2, Color aColour)
    {
        AddVert(aPos, aNormal, aUv, aColour);
        _Uvs2[_Uvs2.Count - 1] = aUv2;
        _HasUv2 = true;
    }

    /// <summary>
    /// Indices are absolute: count from the first vertex added since the last Flush.
    /// </summary>
    public void AddTriangle(int a, int b, int c)
    {
        _Indices.Add(a);
        _Indices.Add(b);
        _Indices.Add(c);
    }

    public Mesh Flush()
    {
        return Flush(MeshTopology.Triangles, 1, 1, 1);
    }

    /// <summary>
    /// Makes a new mesh of everything added, with the indices in aTopology as submesh 0, and
    /// empties the builder for reuse. The three ints scale the positions along x, y and z (1, 1, 1
    /// keeps them as given); a scale that differs between axes turns the normals to match.
    /// </summary>
    public Mesh Flush(MeshTopology aTopology, int aScaleX, int aScaleY, int aScaleZ)
    {
        var vertices = _Vertices.ToArray();
        var normals = _Normals.ToArray();
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 v = vertices[i];
            vertices[i] = new Vector3(v.x * aScaleX, v.y * aScaleY, v.z * aScaleZ);
            if (aScaleX != aScaleY || aScaleY != aScaleZ)
            {
                // Normals go by the inverse scale; the cofactors give its direction without a
                // division.
                Vector3 n = normals[i];
                normals[i] = Vector3.Normalize(new Vector3(n.x * aScaleY * aScaleZ, n.y * aScaleX * aScaleZ, n.z * aScaleX * aScaleY));
            }
        }

        var mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = _Uvs.ToArray();
        if (_HasUv2)
        {
            mesh.uv2 = _Uvs2.ToArray();
        }
        mesh.colors = _Colors.ToArray();
        mesh.SetIndices(_Indices.ToArray(), aTopology, 0);
        mesh.RecalculateBounds();

        _Vertices.Clear();
        _Normals.Clear();
        _Uvs.Clear();
        _Uvs2.Clear();
        _Colors.Clear();
        _Indices.Clear();
        _HasUv2 = false;
        return mesh;
    }
}
