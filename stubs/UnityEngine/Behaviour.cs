// Stand-in for the Unity engine: Behaviour, MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;   // Awake has run
        internal bool live;     // OnEnable has run and OnDisable has not since
        internal bool started;  // Start has run
        internal bool dying;    // being destroyed on its own

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Host.UpdateBehaviour(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Invocation> invokes = new List<Invocation>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        // Runs the method of that name (private included); StopCoroutine(methodName) stops it.
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName);
            IEnumerator routine = m == null ? null : Host.Call(this, m, null) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin(routine, methodName);
        }

        private Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        // Stops those started by that name, also when called from inside one (it ends at its next yield).
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.methodName == methodName) co.Finish();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Finish();
        }

        // Calls the method (private included) after that many seconds of scaled time.
        public void Invoke(string methodName, float time)
        {
            invokes.Add(new Invocation { methodName = methodName, due = Time.timeD + time, frame = Host.frame });
        }

        public void CancelInvoke() { invokes.Clear(); }
    }

    internal sealed class Invocation
    {
        internal string methodName;
        internal double due;
        internal int frame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Yielded, it is run as a nested routine: the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until = -1;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledD + seconds;
                return Time.unscaledD < until - Time.Epsilon;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object wait;
        private int waitFrame;
        private double until;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        // Whether the wait is over: WaitForEndOfFrame only in the end-of-frame pass, the rest in the pass after
        // Update, never in the frame in which it was yielded.
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Host.frame <= waitFrame) return false;
            if (wait is WaitForSeconds) return Time.timeD >= until - Time.Epsilon;
            AsyncOperation op = wait as AsyncOperation;
            if (op != null) return op.isDone;
            Coroutine co = wait as Coroutine;
            if (co != null) return co.done;
            return true;
        }

        // Runs to the next yield; a yielded IEnumerator runs nested, at once.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Finish();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = y;
                waitFrame = Host.frame;
                WaitForSeconds s = y as WaitForSeconds;
                if (s != null) until = Time.timeD + s.seconds;
                return;
            }
        }

        internal void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }
}
