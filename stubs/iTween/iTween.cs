// Stand-in for iTween (Bob Berkebile, Pixelplacement), the tweening library that slides and fades the
// game's dialogs and moves the settings switches. A small replacement written from the callers: each
// MoveTo, MoveBy or ValueTo adds an iTween component to its target that runs over the frames from
// Time.deltaTime, eased, and calls its callbacks by name (as SendMessage would) or as delegates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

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
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

    public static void StopByName(string name)
    {
        foreach (iTween t in sTweens.ToArray()) if (t != null && t._name == name) t.Dispose();
    }
    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
    }
    public static void Stop()
    {
        foreach (iTween t in sTweens.ToArray()) if (t != null) t.Dispose();
    }
    public static int Count() { sTweens.RemoveAll(t => t == null); return sTweens.Count; }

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
        if (o is string s)
        {
            if (Enum.TryParse(s, true, out EaseType parsed)) return parsed;
            Debug.LogError("iTween Error: \"" + s + "\" is not an ease type");
        }
        return EaseType.easeOutExpo;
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
        if (!isRunning) { Begin(); if (mDone) return; }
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
            if (method == "to")
            {
                object p = mArgs["position"];
                mEnd = p is Transform pt ? (mLocal ? pt.localPosition : pt.position) : p is Vector3 pv ? pv : mStart;
            }
            else mEnd = mArgs["amount"] is Vector3 a ? a : Vector3.zero;
            if (mArgs.Contains("x")) mEnd.x = F(mArgs["x"]);
            if (mArgs.Contains("y")) mEnd.y = F(mArgs["y"]);
            if (mArgs.Contains("z")) mEnd.z = F(mArgs["z"]);
        }
        else
        {
            mFrom = mArgs["from"];
            mTo = mArgs["to"];
            if (mFrom == null || mTo == null) { Debug.LogError("iTween Error: ValueTo needs \"from\" and \"to\""); Dispose(); return; }
        }
        Call("onstart", null);
    }

    void Apply(float e)
    {
        if (type == "move" && method == "to")
        {
            Vector3 v = mStart + (mEnd - mStart) * e;
            if (mLocal) transform.localPosition = v; else transform.position = v;
            Call("onupdate", null);
        }
        else if (type == "move")
        {
            Space space = mArgs["space"] is Space s ? s : Space.Self;
            transform.Translate(mEnd * (e - mLastEase), space);
            mLastEase = e;
            Call("onupdate", null);
        }
        else Call("onupdate", Value(e));
    }

    object Value(float e)
    {
        if (mFrom is Vector3 v0 && mTo is Vector3 v1) return v0 + (v1 - v0) * e;
        if (mFrom is Vector2 w0 && mTo is Vector2 w1) return w0 + (w1 - w0) * e;
        if (mFrom is Color c0 && mTo is Color c1) return new Color(c0.r + (c1.r - c0.r) * e, c0.g + (c1.g - c0.g) * e, c0.b + (c1.b - c0.b) * e, c0.a + (c1.a - c0.a) * e);
        float f0 = F(mFrom), f1 = F(mTo);
        return f0 + (f1 - f0) * e;
    }

    // onupdate of a ValueTo gets the current value in place of onupdateparams, as iTween does.
    void Call(string key, object value)
    {
        object callback = mArgs[key];
        if (callback == null) return;
        bool hasParam = value != null || mArgs.Contains(key + "params");
        object param = value ?? mArgs[key + "params"];
        if (callback is Action<object> action) { action(param); return; }
        if (!(callback is string name)) { Debug.LogError("iTween Error: " + key + " must be a method name or an Action<object>"); return; }
        GameObject target = mArgs.Contains(key + "target") ? mArgs[key + "target"] as GameObject : gameObject;
        if (target == null) return;
        SendMessage(target, name, param, hasParam);
    }

    static void SendMessage(GameObject target, string name, object param, bool hasParam)
    {
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = null;
            for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1 && (m == null || (c.GetParameters().Length == 1) == hasParam)) m = c;
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { param ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear: case EaseType.punch: return t;
            case EaseType.spring: return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
        string n = type.ToString();
        if (n.StartsWith("easeInOut")) { string f = n.Substring(9); return t < 0.5f ? In(f, 2f * t) / 2f : 1f - In(f, 2f - 2f * t) / 2f; }
        if (n.StartsWith("easeIn")) return In(n.Substring(6), t);
        return 1f - In(n.Substring(7), 1f - t);
    }

    static float In(string family, float t)
    {
        switch (family)
        {
            case "Quad": return t * t;
            case "Cubic": return t * t * t;
            case "Quart": return t * t * t * t;
            case "Quint": return t * t * t * t * t;
            case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
            case "Back": return t * t * (2.70158f * t - 1.70158f);
            case "Bounce": return 1f - BounceOut(1f - t);
            case "Elastic": return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            default: return t;
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
