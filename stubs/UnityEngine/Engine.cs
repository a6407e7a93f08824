// Stand-in for the Unity engine's player loop: the live scene, the message loop (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy found by reflection), coroutines and the end of
// frame destruction. The frame itself is driven by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<Component> sLive = new List<Component>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
        internal static int sFrame;

        internal static void Reset()
        {
            foreach (GameObject go in sRoots.ToArray()) go.DestroyNow();
            sRoots.Clear(); sLive.Clear(); sDestroyQueue.Clear(); sCoroutines.Clear();
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            if (sMessages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            sMessages[(type, name)] = m;
            return m;
        }

        internal static void CallMessage(Component c, string name)
        {
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return;
            // A message that returns IEnumerator, such as a coroutine Start, only has its
            // enumerator created and dropped here, unlike Unity, which runs Start as a coroutine.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Register(Component c) { sLive.Add(c); }
        internal static void RegisterTree(GameObject go)
        {
            go.mLive = true;
            foreach (Component c in go.mComponents) sLive.Add(c);
            foreach (Transform child in go.mTransform.mChildren) RegisterTree(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (c.mDestroyed) return;
            if (!c.mAwoken) { c.mAwoken = true; CallMessage(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.mEnableCalled && c.gameObject.activeInHierarchy)
            {
                c.mEnableCalled = true;
                CallMessage(c, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            // This also runs when a MonoBehaviour is merely disabled, so disabling stops its
            // coroutines, unlike Unity, where only deactivating its GameObject or destroying it
            // does.
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (!c.mEnableCalled) return;
            c.mEnableCalled = false;
            CallMessage(c, "OnDisable");
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray()) Activate(c);
            foreach (Transform child in go.mTransform.mChildren.ToArray()) if (child.gameObject.mActiveSelf) ActivateTree(child.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray()) Deactivate(c);
            foreach (Transform child in go.mTransform.mChildren.ToArray()) if (child.gameObject.mActiveSelf) DeactivateTree(child.gameObject);
        }

        internal static void UpdateActivation(GameObject go, bool wasActive)
        {
            if (!go.mLive || go.mDestroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) ActivateTree(go);
            else if (!now && wasActive) DeactivateTree(go);
        }

        internal static void QueueDestroy(Object obj) { if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { mRoutine = routine, mOwner = owner, mFrame = sFrame };
            Step(co);
            if (!co.mDone) sCoroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in sCoroutines) if (co.mOwner == (object)owner) co.mDone = true;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (co.mRoutine.MoveNext()) co.mWait = co.mRoutine.Current;
                else co.mDone = true;
            }
            catch (Exception e) { co.mDone = true; Debug.LogException(e); }
        }

        static bool Ready(object wait)
        {
            if (wait is Coroutine c) return c.mDone;
            if (wait is CustomYieldInstruction y) return !y.keepWaiting;
            // A yielded IEnumerator that is not a CustomYieldInstruction is never stepped and lets
            // the caller resume the next frame, unlike Unity, which runs it as a nested coroutine.
            return true;
        }

        static bool Runnable(Component c)
        {
            return !c.mDestroyed && c.mGameObject.mLive && (c is Behaviour b ? b.isActiveAndEnabled : c.mGameObject.activeInHierarchy);
        }

        internal static void Frame()
        {
            sFrame++;
            Component[] live = sLive.ToArray();
            foreach (Component c in live)
                if (!c.mStarted && c is MonoBehaviour && Runnable(c)) { c.mStarted = true; CallMessage(c, "Start"); }
            foreach (Component c in live) if (c.mStarted && Runnable(c)) CallMessage(c, "Update");
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mDone) continue;
                if (co.mOwner.mDestroyed || !co.mOwner.gameObject.activeInHierarchy) { co.mDone = true; continue; }
                if (co.mFrame < sFrame && Ready(co.mWait)) { co.mFrame = sFrame; Step(co); }
            }
            sCoroutines.RemoveAll(co => co.mDone);
            foreach (Component c in live) if (c.mStarted && Runnable(c)) CallMessage(c, "LateUpdate");
            while (sDestroyQueue.Count > 0)
            {
                Object obj = sDestroyQueue[0];
                sDestroyQueue.RemoveAt(0);
                obj.DestroyNow();
            }
            sLive.RemoveAll(c => c.mDestroyed);
        }
    }
}
