// Stand-in for UnityEngine.MonoBehaviour, coroutines, Invoke and the yield instructions
// (null and WaitForEndOfFrame wait a frame, WaitForSeconds waits game time,
// a nested IEnumerator or Coroutine waits until it ends).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return StandIn.Player.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)StandIn.Player.CallMethod(this, methodName, null));
        }
        public void StopCoroutine(Coroutine routine) { StandIn.Player.StopCoroutine(this, routine, null, null); }
        public void StopCoroutine(IEnumerator routine) { StandIn.Player.StopCoroutine(this, null, routine, null); }
        public void StopCoroutine(string methodName) { StandIn.Player.StopCoroutine(this, null, null, methodName); }

        public void Invoke(string methodName, float time) { StandIn.Player.Invoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_pOwner;
        internal IEnumerator m_pRoutine;
        internal string m_strMethod;
        internal object m_pWaitFor;
        internal bool m_isDone;
        internal int m_iYieldFrame;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
