// Stand-in for the Unity engine's Object: names, equality that treats destroyed objects as null,
// Instantiate (cloning a whole object tree) and Destroy at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only HideAndDontSave is defined here. Unity's HideFlags also has members such as DontSave
    /// and HideInHierarchy, which this enum lacks.
    /// </summary>
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        static int sNextId = 1;
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] readonly int mInstanceId = sNextId++;
        [NonSerialized] string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return mInstanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return mInstanceId; }

        static bool IsNull(Object o) { return (object)o == null || o.mDestroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return Cloner.CloneAsset(so);
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            GameObject copy = Cloner.CloneTree(source, out Dictionary<Object, Object> map);
            copy.name = source.name + "(Clone)";
            copy.GoLive();
            return original is Component ? map[original] : copy;
        }

        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }

        internal virtual void DestroyNow() { mDestroyed = true; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// This attribute takes a single required type. Unity's RequireComponent also has
        /// constructors that take two or three types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the type's constructor runs here, and non-public constructors are allowed. Unity's
        /// CreateInstance also calls Awake and OnEnable on the new object.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
