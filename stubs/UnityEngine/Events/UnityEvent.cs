// Stand-in for Unity's UnityEvent family: UnityAction delegates, UnityEventBase, UnityEvent and UnityEvent<T0>.
// Keeps the runtime listeners (AddListener, RemoveAllListeners) and calls them in order on
// Invoke. No persistent (inspector) calls: scenes are built in code. A listener's exception propagates out of
// Invoke, as Unity's InvokableCall lets it; the caller (a message or coroutine) is where the stand-in logs it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized (neither by Unity nor by Instantiate here).
        internal abstract void ClearListeners();

        public void RemoveAllListeners()
        {
            ClearListeners();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public UnityEvent() { }

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }


        /// <summary>Calls every listener in the order added, on a copy of the list so that a listener may change it.</summary>
        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call();
        }

        internal override void ClearListeners()
        {
            m_Calls.Clear();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }


        /// <summary>Calls every listener in the order added, on a copy of the list so that a listener may change it.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }

        internal override void ClearListeners()
        {
            m_Calls.Clear();
        }
    }
}
