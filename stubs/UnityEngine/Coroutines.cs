// Stand-in for UnityEngine's coroutine and yield types (Unity engine, not served by any registry): Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation; Engine resumes them.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;           // null for coroutines the engine itself runs
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal WaitKind m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal Coroutine m_WaitOn;              // the coroutine waited for

        internal enum WaitKind { None, NextFrame, ScaledTime, EndOfFrame, FixedUpdate, Coroutine }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Runs as a nested routine: it is resumed every frame while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }

    /// <summary>An asynchronous engine job; the stand-in's jobs are done when they are returned, so a coroutine that yields one goes on next frame.</summary>
    public class AsyncOperation : YieldInstruction { }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
