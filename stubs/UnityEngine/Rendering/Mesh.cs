// Stand-in for Unity's Mesh: holds vertices, normals, uvs, colours and the indices of its submeshes.
using System;
using System.Collections.Generic;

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
        readonly List<int[]> _indices = new List<int[]> { new int[0] };
        readonly List<MeshTopology> _topologies = new List<MeshTopology> { MeshTopology.Triangles };

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public int subMeshCount
        {
            get { return _indices.Count; }
            set
            {
                while (_indices.Count < value) { _indices.Add(new int[0]); _topologies.Add(MeshTopology.Triangles); }
                while (_indices.Count > value && value > 0) { _indices.RemoveAt(_indices.Count - 1); _topologies.RemoveAt(_topologies.Count - 1); }
            }
        }

        /// <summary>The triangles of every submesh; setting them makes one triangle submesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < _indices.Count; i++)
                    if (_topologies[i] == MeshTopology.Triangles) all.AddRange(_indices[i]);
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            foreach (var index in indices)
                if (index < 0 || index >= _vertices.Length)
                    throw new ArgumentException("Mesh.SetIndices: index " + index + " is out of bounds of " + _vertices.Length + " vertices");
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            _indices[submesh] = (int[])indices.Clone();
            _topologies[submesh] = topology;
        }

        public int[] GetIndices(int submesh) { return (int[])_indices[submesh].Clone(); }
        public MeshTopology GetTopology(int submesh) { return _topologies[submesh]; }
        public void RecalculateBounds() { }
    }
}
