/*
 * Pools effect instances per prefab and plays them on request. A prefab reached by resource path
 * or passed directly resolves to one EffectType, keyed by its GameObject instance ID. Every type
 * is also listed so Update and KillAttachedEffects can walk all pools. This class is not a
 * MonoBehaviour, so its owner must call Update each frame for finished effects to be killed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager
{
    private const string ASSETS_ROOT = "Assets/Resources/";
    private static EffectManager s_Instance;
    /// <summary>
    /// Maps a resource path to its type. prefabCache lets different paths, or a prefab passed
    /// directly, share one pool.
    /// </summary>
    private Dictionary<string, EffectType> cache = new Dictionary<string, EffectType>();
    private Dictionary<int, EffectType> prefabCache = new Dictionary<int, EffectType>();
    private List<EffectType> types = new List<EffectType>();

    public readonly GameObject EffectsRoot;

    public EffectManager()
    {
        EffectsRoot = new GameObject("Effects");
    }

    public static EffectManager Instance
    {
        get
        {
            // A root destroyed with its scene takes the pooled instances with it, so the manager
            // starts again.
            if (s_Instance == null || s_Instance.EffectsRoot == null)
            {
                s_Instance = new EffectManager();
            }
            return s_Instance;
        }
    }
    private EffectType GetOrCreateType(string name)
    {
        EffectType type;
        if (!cache.TryGetValue(name, out type))
        {
            // A failed load throws before anything is cached, so each later call with that path
            // tries loading again.
            Effect prefab = Resources.Load<Effect>(name);
            if (prefab == null)
                throw new Exception("Unable to load effect at path: " + name);
            type = GetOrCreateType(prefab);
            cache[name] = type;
        }
        return type;
    }

    private EffectType GetOrCreateType(Effect prefab)
    {
        int id = prefab.gameObject.GetInstanceID();
        EffectType type;
        if (!prefabCache.TryGetValue(id, out type))
        {
            type = new EffectType(prefab);
            prefabCache[id] = type;
            types.Add(type);
        }
        return type;
    }

    public Effect PlayEffect(Effect prefab,
        Vector3? position = null, Quaternion? rotation = null,
        Transform parent = null, Action executeWhenDone = null)
    {
        return PlayEffect(GetOrCreateType(prefab), position, rotation, parent, executeWhenDone);
    }

    public Effect PlayEffect(string name,
        Vector3? position = null, Quaternion? rotation = null,
        Transform parent = null, Action executeWhenDone = null)
    {
        return PlayEffect(GetOrCreateType(name), position, rotation, parent, executeWhenDone);
    }

    private Effect PlayEffect(EffectType type,
        Vector3? position = null, Quaternion? rotation = null,
        Transform parent = null, Action executeWhenDone = null)
    {
        Effect effect = type.CreateOrRecycle();
        // With no parent the effect goes under EffectsRoot. Position and rotation are local to
        // whichever parent is used, and when omitted the instance keeps its previous local values.
        effect.transform.SetParent(parent ?? this.EffectsRoot.transform, false);
        if (position != null)
        {
            effect.transform.localPosition = position.Value;
        }
        if (rotation != null)
        {
            effect.transform.localRotation = rotation.Value;
        }
        // Assigned before Initialize so a recycled instance drops its previous callback.
        effect.ExecuteWhenDone = executeWhenDone;
        effect.Initialize();
        return effect;
    }

    public bool IsPlayingEffect(string name)
    {
        // An unused name still loads and registers a type, and throws if the path holds no Effect.
        EffectType type = GetOrCreateType(name);
        return type.IsPlaying();
    }

    public void Update()
    {
        for (int i = 0; i < types.Count; ++i)
        {
            EffectType type = types[i];
            type.Update();
        }
    }

    public void KillAttachedEffects(Transform transform)
    {
        for (int i = 0; i < types.Count; ++i)
        {
            EffectType type = types[i];
            // Only effects whose direct parent is this transform are killed; deeper descendants
            // are left alone.
            type.KillAttachedEffects(transform);
        }
    }
}
