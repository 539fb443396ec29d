// Stand-in for Unity's Mesh: holds vertices, normals, uvs, colours and the indices of one submesh.
using System;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[] _indices = new int[0];
        MeshTopology _topology = MeshTopology.Triangles;

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        /// <summary>The triangle indices; none when the mesh holds another topology.</summary>
        public int[] triangles
        {
            get { return _topology == MeshTopology.Triangles ? (int[])_indices.Clone() : new int[0]; }
            set { SetIndices(value, MeshTopology.Triangles, 0); }
        }

        /// <summary>One submesh is kept; as Unity, indices past the vertices are refused.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            foreach (var index in indices)
                if (index < 0 || index >= _vertices.Length)
                    throw new ArgumentException("Mesh.SetIndices: index " + index + " is out of bounds of " + _vertices.Length + " vertices");
            _indices = (int[])indices.Clone();
            _topology = topology;
        }

        public void RecalculateBounds() { }
    }
}
