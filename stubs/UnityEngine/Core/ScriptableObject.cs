// Stand-in for Unity's ScriptableObject: a data asset; the host makes one with new and fills its fields.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
    }
}
