/*
 * Base class for timed buffs. ApplyBuff sets the remaining life, Update counts it down and reports
 * whether the buff is still alive, and mNext links idle instances into BuffManager's per-type free
 * list.
 */
using UnityEngine;

public class BaseBuff
{
    public enum BuffType
    {
        SPEEDBOOST,
        SHIELD,
        DODGE,
        STAMINA,
        LAUNCH,
        TUTORIAL,
        LAUNCHFAIL,

        NUMTYPES,
    }

    protected BuffType mBuffType ;
    protected float mLife ;

    public BaseBuff mNext;

    public void SetBuffType(BuffType type)
    {
        mBuffType = type ;
    }

    public BuffType GetBuffType()
    {
        return mBuffType ;
    }

    public virtual void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mLife = duration ;       
    }

    public virtual void RemoveBuff(BeyBlade blade)
    {
    }

    /// <summary>
    /// Returns false once the life reaches zero or below; e.g. duration 2 with 0.5-second steps
    /// expires on the fourth call.
    /// </summary>
    public virtual bool Update(float dTime)
    {
        mLife -= dTime;
        if (mLife <= 0.0f)
        {
            return false;
        }

        return true;
    }

    public virtual void HandleImpact(Vector3 pos) {}

}
