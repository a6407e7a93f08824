// Stand-in for the Unity engine's UnityEvent and UnityAction: listeners added in code, and the
// persistent calls that a prefab's data wires to a component's method.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    internal sealed class PersistentCall
    {
        internal Object mTarget;
        internal string mMethod;
        internal string mArgument;

        internal void Invoke(object dynamicArg)
        {
            if (mTarget == null) return;
            MethodInfo m = null;
            for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = c.GetParameters().Length;
                    if (c.Name != mMethod || n > 1 || (mArgument != null && n == 0)) continue;
                    if (m == null || n == 0) m = c;
                }
            if (m == null) throw new MissingMethodException(mTarget.GetType().Name, mMethod);
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                args = new[] { mArgument == null ? dynamicArg : AssetLoader.ConvertString(mArgument, p) };
            }
            try { m.Invoke(mTarget, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<PersistentCall> mPersistent = new List<PersistentCall>();

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object arg) { foreach (PersistentCall p in mPersistent.ToArray()) p.Invoke(arg); }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall p in mPersistent)
                copy.mPersistent.Add(new PersistentCall { mTarget = remap(p.mTarget), mMethod = p.mMethod, mArgument = p.mArgument });
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }
        public override void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in mListeners.ToArray()) a();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { mListeners.Remove(call); }
        public override void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in mListeners.ToArray()) a(arg0);
        }
    }
}
