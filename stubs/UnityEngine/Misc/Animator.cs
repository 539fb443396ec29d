// Stand-in for Unity's Animator: a store of parameters and layer weights, with no controller, states or
// animation. Any parameter name is accepted. A trigger is a bool parameter that SetTrigger sets and
// ResetTrigger clears, as in Unity (GetBool reads it); nothing consumes it here, as there are no transitions.
// The parameters are runtime state, not serialized: Instantiate gives a clone a fresh store.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        /// <summary>The last value set (by SetBool, or SetTrigger/ResetTrigger); false if never set.</summary>
        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(name, out var value) && value;
        }

        public void SetInteger(string name, int value) { m_Integers[name] = value; }

        /// <summary>Host-side read (Unity has it; src/ doesn't call it): the last value set, 0 if never set.</summary>
        public int GetInteger(string name)
        {
            return m_Integers.TryGetValue(name, out var value) ? value : 0;
        }

        public void SetTrigger(string name) { m_Bools[name] = true; }

        /// <summary>Host-side (Unity has it; src/ doesn't call it): clears a trigger that the host has seen.</summary>
        public void ResetTrigger(string name) { m_Bools[name] = false; }

        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
    }
}
