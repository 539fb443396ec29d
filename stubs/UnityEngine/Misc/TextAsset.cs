// Stand-in for Unity's TextAsset: a text file's contents.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        /// <summary>Host-side use of Unity's constructor: an asset holding this text.</summary>
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text { get { return m_Text; } }
    }
}
