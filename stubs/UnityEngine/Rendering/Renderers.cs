// Stand-in for Unity's rendering components and assets: there is no renderer here, so these only keep
// what the game sets on them (mesh, material, colour, texture, text).
namespace UnityEngine
{
    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object { }

    public class Material : Object
    {
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        /// <summary>Host-side: a material asset of this name (Unity's takes a Shader).</summary>
        public Material(string name) { this.name = name; }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [SerializeField] bool m_Enabled = true;
        bool _instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; _instanced = false; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    _instanced = true;
                }
                return m_Material;
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class BoxCollider : Collider { }
}
