// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> listeners;

        private List<UnityAction> Listeners
        {
            get { return listeners ??= new List<UnityAction>(); }
        }

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners.RemoveAll(listener => listener == call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        /// <summary>
        /// Only listeners added in code are called here; Unity's UnityEvent also calls the
        /// persistent listeners set in the Inspector, which this stub has no notion of.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in Listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> listeners;

        private List<UnityAction<T0>> Listeners
        {
            get { return listeners ??= new List<UnityAction<T0>>(); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Listeners.RemoveAll(listener => listener == call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
