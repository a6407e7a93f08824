/*
 * Holds every instance made from one prefab. Instances are reused rather than destroyed, so the
 * list only grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectType
{
    private bool loaded;
    private List<Effect> instances = new List<Effect>();
    private Effect resource;

    public EffectType(Effect prefab)
    {
        this.resource = prefab;
    }

    public Effect CreateOrRecycle()
    {
        // Returns the first recyclable instance in creation order and instantiates a new one only
        // when none is free.
        foreach (Effect effect in instances)
        {
            if (effect.CanRecycle())
            {
                return effect;
            }
        }
        Effect newEffect = GameObject.Instantiate<Effect>(resource);
        instances.Add(newEffect);
        return newEffect;
    }

    public bool IsPlaying()
    {
        for (int i = 0; i < instances.Count; ++i)
        {
            Effect instance = instances[i];
            if (instance.IsAlive())
            {
                return true;
            }
        }
        return false;
    }

    public void Update()
    {
        for (int i = 0; i < instances.Count; ++i)
        {
            Effect instance = instances[i];
            // Kills instances that are still in use but have finished, which makes them recyclable
            // for the next request.
            if (!instance.CanRecycle() && !instance.IsAlive())
            {
                instance.Kill();
            }
        }
    }

    public void KillAttachedEffects(Transform transform)
    {
        for (int i = 0; i < instances.Count; ++i)
        {
            Effect instance = instances[i];
            if (instance.transform.parent == transform)
            {
                instance.Kill();
            }
        }
    }
}
