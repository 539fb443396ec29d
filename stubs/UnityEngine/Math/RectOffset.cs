// Stand-in for Unity's RectOffset: the padding of a layout group, in whole pixels.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        internal RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; internal set; }
        public int right { get; internal set; }
        internal int top { get; set; }
        internal int bottom { get; set; }
    }
}
