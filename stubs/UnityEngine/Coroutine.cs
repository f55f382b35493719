// Stand-in for UnityEngine's yield instructions (Unity 4 API): Coroutine, WaitForSeconds,
// WaitForEndOfFrame and AsyncOperation, run by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_until;
		internal bool m_done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
	}
}
