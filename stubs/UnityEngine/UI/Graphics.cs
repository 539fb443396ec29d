// Stand-in for Unity's UI graphics: Graphic (abstract, as Unity's) keeps its colour, Image its sprite, Text its
// string. Nothing is drawn here; the fields are serialized so that Instantiate copies them.
// Getters not in src/'s surface (color, sprite, text) are kept for the host, which reads what the screen shows.

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        /// <summary>As Unity's: null is kept as the empty string.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
