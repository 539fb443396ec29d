/*
 * Builds a nine-slice mesh on a unit quad centered on the origin, so the corners keep their
 * texture region while the edges and center stretch. The mesh goes to this object's MeshFilter,
 * and a tinted copy of a material goes to its MeshRenderer. Regenerate, run from the context menu,
 * computes the mesh border widths and texture border UVs. It then adds the center and the eight
 * border quads to a MeshBuilder through AddQuad and stores the lossy scale it used in
 * _CurrentGenScale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NinePatch : MonoBehaviour
{
    [SerializeField]
    private Texture2D _texture;
    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private Material _material;
    [SerializeField]
    private Vector2 _meshBorder = new Vector2(0.0025f, 0.0025f);
    [SerializeField]
    private bool _AbsoluteMeshBorder = true;
    [SerializeField]
    private Vector2 _textureBorder = new Vector2(0.1f, 0.1f);
    [SerializeField]
    private bool _FillCenter = true;

    [SerializeField]
    [HideInInspector]
    private Vector2 _CurrentGenScale;

    /// <summary>
    /// Appends four vertices in the order (x1,y1), (x0,y1), (x0,y0), (x1,y0), with matching UVs in
    /// both UV channels and white vertex color. It then adds two triangles indexed from the vertex
    /// count taken before the call.
    /// </summary>
    void AddQuad(MeshBuilder meshBuilder, float x0, float y0, float x1, float y1, float tx0, float ty0, float tx1, float ty1)
    {
        int start = meshBuilder.Vertices.Count;

        meshBuilder.AddVert(new Vector3(x1, y1, 0), Vector3.back, new Vector2(tx1, ty1), new Vector2(tx1, ty1), Color.white);
        meshBuilder.AddVert(new Vector3(x0, y1, 0), Vector3.back, new Vector2(tx0, ty1), new Vector2(tx0, ty1), Color.white);
        meshBuilder.AddVert(new Vector3(x0, y0, 0), Vector3.back, new Vector2(tx0, ty0), new Vector2(tx0, ty0), Color.white);
        meshBuilder.AddVert(new Vector3(x1, y0, 0), Vector3.back, new Vector2(tx1, ty0), new Vector2(tx1, ty0), Color.white);

        meshBuilder.AddTriangle(start, start + 2, start + 1);
        meshBuilder.AddTriangle(start, start + 3, start + 2);
    }

    [ContextMenu("Regenerate Mesh")]
    void Regenerate()
    {
        Vector2 lossyScale = transform.lossyScale;

        float u, v;

        if (_AbsoluteMeshBorder) {
            // Dividing by the scale keeps the border a fixed world size. On an object scaled 0.5
            // wide, a 0.0025 border becomes 0.005 in mesh units, which scales back to 0.0025.
            // Clamping keeps the value within 0..1.
            u = Mathf.Clamp01(_meshBorder.x / lossyScale.x);
            v = Mathf.Clamp01(_meshBorder.y / lossyScale.y);
        }
        else {
            // Otherwise the border is taken directly in the unit quad's local units.
            u = Mathf.Clamp01(_meshBorder.x);
            v = Mathf.Clamp01(_meshBorder.y);
        }

        float texBorderX = Mathf.Clamp01(_textureBorder.x);
        float texBorderY = Mathf.Clamp01(_textureBorder.y);

        float halfWidth = 0.5f;
        float halfHeight = 0.5f;

        float x0 = -halfWidth;
        float y0 = -halfHeight;
        float x1 = +halfWidth;
        float y1 = +halfHeight;

        float xMeshMin = x0 + u;
        float yMeshMin = y0 + v;
        float xMeshMax = x1 - u;
        float yMeshMax = y1 - v;

        float texLeft = 0.0f;
        float texBottom = 0.0f;
        float texRight = 1.0f;
        float texTop = 1.0f;

        float xTexMin = texLeft + texBorderX;
        float yTexMin = texBottom + texBorderY;
        float xTexMax = texRight - texBorderX;
        float yTexMax = texTop - texBorderY;

        
        Mesh mesh = null;

        // The eight border quads are built only when the mesh and texture borders are nonzero on
        // both axes. Otherwise only the center is drawn, if it is filled.
        bool drawScaled = u > 0.0f && v > 0.0f && texBorderX > 0.0f && texBorderY > 0.0f;

        if (_FillCenter || drawScaled) {
            // Each quad has four vertices, so the center needs 4, the borders 32 and both together
            // 36. Each quad has two triangles, so the triangle count is half the vertex count.
            int maxVerts = (_FillCenter ? 4 : 0) + (drawScaled ? 32 : 0);

            MeshBuilder meshBuilder = new MeshBuilder(maxVerts, maxVerts / 2);

            // center
            if (_FillCenter) {
                AddQuad(meshBuilder, xMeshMin, yMeshMin, xMeshMax, yMeshMax, xTexMin, yTexMin, xTexMax, yTexMax);
            }

            if (drawScaled) {
                // bottom left corner
                AddQuad(meshBuilder, x0, y0, xMeshMin, yMeshMin, texLeft, texBottom, xTexMin, yTexMin);

                // bottom right corner
                AddQuad(meshBuilder, xMeshMax, y0, x1, yMeshMin, xTexMax, texBottom, texRight, yTexMin);

                // top right corner
                AddQuad(meshBuilder, x1, y1, xMeshMax, yMeshMax, texRight, texTop, xTexMax, yTexMax);

                // top left corner
                AddQuad(meshBuilder, x0, yMeshMax, xMeshMin, y1, texLeft, yTexMax, xTexMin, texTop);

                // left edge
                AddQuad(meshBuilder, x0, yMeshMin, xMeshMin, yMeshMax, texLeft, yTexMin, xTexMin, yTexMax);

                // right edge
                AddQuad(meshBuilder, xMeshMax, yMeshMin, x1, yMeshMax, xTexMax, yTexMin, texRight, yTexMax);

                // bottom edge
                AddQuad(meshBuilder, xMeshMin, y0, xMeshMax, yMeshMin, xTexMin, texBottom, xTexMax, yTexMin);

                // top edge
                AddQuad(meshBuilder, xMeshMin, yMeshMax, xMeshMax, y1, xTexMin, yTexMax, xTexMax, texTop);
            }

            // If neither the center nor the borders are built, mesh stays null and the MeshFilter
            // gets no mesh.
            mesh = meshBuilder.Flush();
        }
        
        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        if (mf == null) {
            mf = gameObject.AddComponent<MeshFilter>();
        }
        mf.mesh = mesh;

        // A fresh copy on each generation lets the texture and color differ per object without
        // changing the shared _material asset. The previous copy is destroyed before it is
        // replaced.
        Material material = new Material(_material);
        material.name += "(modified)";

        material.mainTexture = _texture;
        material.color = _color;

        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        if (mr == null) {
            mr = gameObject.AddComponent<MeshRenderer>();
        }
        else {
            Destroy(mr.sharedMaterial);
        }
        mr.sharedMaterial = material;

        _CurrentGenScale = lossyScale;

        Debug.Log(this.GetHierarchyName() + " 9-patch generated");
	}
}
