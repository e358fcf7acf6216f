// Stand-in for Unity's coroutine yield types (Unity engine): Coroutine, YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the objects a coroutine may yield to wait on something.</summary>
    public class YieldInstruction { }

    /// <summary>A running coroutine; yield it from another coroutine to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal int m_waitFrame;
        internal float m_waitTime;
        internal int m_endOfFrame = -1;
        internal Coroutine m_waitCoroutine;
        internal AsyncOperation m_waitOperation;
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Waits until the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>An operation spread over frames (scene loads); done once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; }

        public AsyncOperation() { allowSceneActivation = true; }
    }
}
