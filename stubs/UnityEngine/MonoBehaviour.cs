// Stand-in for UnityEngine.MonoBehaviour (Unity engine): scripts with messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts. Messages (Awake, Start, Update...) are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_enableSent;

        /// <summary>Runs routine up to its first yield now, then once per frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        /// <summary>Stops the coroutine this behaviour runs on that very IEnumerator.</summary>
        public void StopCoroutine(IEnumerator routine) {
            foreach (Coroutine c in Engine.s_coroutines.ToArray())
                if (c.m_owner == (object)this && c.m_routine == routine) Engine.StopCoroutine(c);
        }
        public void StopCoroutine(Coroutine routine) {
            if (routine != null && routine.m_owner == (object)this) Engine.StopCoroutine(routine);
        }
        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        /// <summary>Calls the method named methodName after time seconds (scaled time).</summary>
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }
}
