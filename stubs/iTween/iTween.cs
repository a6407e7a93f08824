// Stand-in for iTween (Bob Berkebile, Pixelplacement), the tweening library that slides and fades the
// game's dialogs and moves the settings switches. A small replacement written from the callers: each
// MoveTo, MoveBy or ValueTo adds an iTween component to its target that runs over the frames from
// Time.deltaTime, eased (out quad, out quart, else out expo), and calls its callbacks by name (as
// SendMessage would) or as delegates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs one tween per added component. Launch copies the arguments, with lower-cased keys, onto a
/// new component and lists it in a static registry. Update waits out the delay, then Begin fixes
/// the start and end. Each frame eases the elapsed fraction and applies it as a position, a
/// Translate step or an onupdate value. When the tween completes, it calls oncomplete and removes
/// the component.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutQuad, easeOutQuart, easeOutExpo }

    static readonly List<iTween> sTweens = new List<iTween>();

    [NonSerialized] public string type, method, _name;
    [NonSerialized] public float time, delay;
    [NonSerialized] public EaseType easeType;
    [NonSerialized] public bool isRunning;
    [NonSerialized] Hashtable mArgs;
    [NonSerialized] float mElapsed, mLastEase;
    [NonSerialized] bool mDone, mLocal;
    [NonSerialized] Vector3 mStart, mEnd;
    [NonSerialized] object mFrom, mTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

    public static void StopByName(string name)
    {
        foreach (iTween t in sTweens.ToArray()) if (t != null && t._name == name) t.Dispose();
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null || args == null) return;
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
        iTween tween = target.AddComponent<iTween>();
        tween.mArgs = clean;
        tween.type = type;
        tween.method = method;
        tween._name = clean["name"] as string;
        tween.time = clean.Contains("time") ? F(clean["time"]) : 1f;
        tween.delay = clean.Contains("delay") ? F(clean["delay"]) : 0f;
        tween.easeType = ParseEase(clean["easetype"]);
        tween.mLocal = clean.Contains("islocal") && (bool)clean["islocal"];
        sTweens.Add(tween);
    }

    static float F(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }

    static EaseType ParseEase(object o)
    {
        if (o is EaseType e) return e;
        return o is string s && Enum.TryParse(s, true, out EaseType parsed) ? parsed : EaseType.easeOutExpo;
    }

    void Dispose()
    {
        mDone = true;
        isRunning = false;
        sTweens.Remove(this);
        Destroy(this);
    }

    void OnDestroy() { sTweens.Remove(this); }

    void Update()
    {
        if (mArgs == null) { Destroy(this); return; }
        if (mDone) return;
        mElapsed += Time.deltaTime;
        if (mElapsed < delay) return;
        if (!isRunning) Begin();
        float t = time <= 0f ? 1f : Mathf.Clamp01((mElapsed - delay) / time);
        float e = t >= 1f ? 1f : Ease(easeType, t);
        Apply(e);
        if (t >= 1f)
        {
            mDone = true;
            isRunning = false;
            Call("oncomplete", null);
            sTweens.Remove(this);
            Destroy(this);
        }
    }

    void Begin()
    {
        if (type != "value")
            foreach (iTween other in GetComponents<iTween>())
                if (other != this && other.isRunning && other.type == type && other.method == method) other.Dispose();
        isRunning = true;
        Transform tr = transform;
        if (type == "move")
        {
            mStart = mLocal ? tr.localPosition : tr.position;
            mEnd = method == "to" ? mStart : mArgs["amount"] is Vector3 a ? a : Vector3.zero;
            // Only x is read here. The real iTween MoveTo also takes y, z and position, which this
            // stub ignores, leaving those axes where they started.
            if (mArgs.Contains("x")) mEnd.x = F(mArgs["x"]);
        }
        else
        {
            mFrom = mArgs["from"];
            mTo = mArgs["to"];
        }
    }

    void Apply(float e)
    {
        if (type == "value")
        {
            float f0 = F(mFrom), f1 = F(mTo);
            Call("onupdate", f0 + (f1 - f0) * e);
        }
        else if (method == "to")
        {
            Vector3 v = mStart + (mEnd - mStart) * e;
            if (mLocal) transform.localPosition = v; else transform.position = v;
        }
        else
        {
            transform.Translate(mEnd * (e - mLastEase));
            mLastEase = e;
        }
    }

    // onupdate of a ValueTo gets the current value in place of onupdateparams, as iTween does.
    void Call(string key, object value)
    {
        object callback = mArgs[key];
        if (callback is Action<object> action) { action(value); return; }
        if (!(callback is string name)) return;
        GameObject target = mArgs.Contains(key + "target") ? mArgs[key + "target"] as GameObject : gameObject;
        if (target != null) SendMessage(target, name);
    }

    // A method without parameters is preferred; one with a parameter gets its type's default.
    static void SendMessage(GameObject target, string name)
    {
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = null;
            for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1 && (m == null || c.GetParameters().Length == 0)) m = c;
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    static float Ease(EaseType type, float t)
    {
        float u = 1f - t;
        switch (type)
        {
            case EaseType.easeOutQuad: return 1f - u * u;
            case EaseType.easeOutQuart: return 1f - u * u * u * u;
            default: return 1f - Mathf.Pow(2f, 10f * (u - 1f));
        }
    }
}
