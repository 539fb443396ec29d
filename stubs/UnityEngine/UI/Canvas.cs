// Stand-in for Unity's Canvas and CanvasGroup (namespace UnityEngine, as Unity's). Canvas keeps nothing:
// ForceUpdateCanvases does nothing, as there is no layout or rendering here. CanvasGroup keeps its alpha.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>Unity runs the pending layout and canvas rebuilds; there is no layout here, so nothing to do.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        /// <summary>The getter is for the host (how visible the group is); as Unity's, kept in 0..1.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
