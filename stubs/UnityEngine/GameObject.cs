// Stand-in for the Unity engine's GameObject, Component, Behaviour and MonoBehaviour: components,
// activation, [RequireComponent], a RectTransform replacing the Transform, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal Transform mTransform;
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal bool mLive;
        public int layer;
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws for a tag that is not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool live)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (live) { mLive = true; Engine.sRoots.Add(this); }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return mTransform; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == mActiveSelf) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            Engine.UpdateActivation(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            if (mLive) { Engine.Register(c); if (activeInHierarchy) Engine.Activate(c); }
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(mTransform)) return mTransform;
                Transform old = mTransform;
                Transform t = (Transform)Activator.CreateInstance(type, true);
                t.mGameObject = this;
                t.ReplaceOf(old);
                mComponents[mComponents.IndexOf(old)] = t;
                mTransform = t;
                old.mDestroyed = true;
                return t;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
            foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                // Inactive objects are searched too, unlike Unity, whose GetComponentInParent by
                // default returns components only from active GameObjects.
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.sRoots)
            {
                GameObject found = FindIn(root, name);
                if (found != null) return found;
            }
            return null;
        }
        static GameObject FindIn(GameObject go, string name)
        {
            if (!go.activeSelf || go.mDestroyed) return null;
            // Names are compared whole, so a path such as "Parent/Child" finds nothing here,
            // unlike Unity, which accepts a slash-separated path.
            if (go.name == name) return go;
            foreach (Transform child in go.mTransform.mChildren)
            {
                GameObject found = FindIn(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        internal void GoLive()
        {
            Engine.sRoots.Add(this);
            Engine.RegisterTree(this);
            if (activeInHierarchy) Engine.ActivateTree(this);
        }

        internal override void DestroyNow()
        {
            if (mDestroyed) return;
            if (activeInHierarchy) Engine.DeactivateTree(this);
            foreach (Transform child in mTransform.mChildren.ToArray()) child.gameObject.DestroyNow();
            // OnDestroy is sent to every component, even one never awoken, unlike Unity, which
            // sends it only on GameObjects that were once active.
            foreach (Component c in mComponents.ToArray()) { Engine.CallMessage(c, "OnDestroy"); c.mDestroyed = true; }
            mDestroyed = true;
            if (mTransform.mParent != null) mTransform.mParent.mChildren.Remove(mTransform);
            Engine.sRoots.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;
        [NonSerialized] internal bool mAwoken, mStarted, mEnableCalled;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it with an
            // error.
            if (mDestroyed || this is Transform) return;
            if (mEnableCalled) Engine.Deactivate(this);
            Engine.CallMessage(this, "OnDestroy");
            mDestroyed = true;
            mGameObject.mComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (mGameObject == null || !mGameObject.mLive || !mGameObject.activeInHierarchy) return;
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && mGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator mRoutine;
        internal MonoBehaviour mOwner;
        internal object mWait;
        internal bool mDone;
        internal int mFrame;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
