/*
 * Lazily created singleton that pools buffs by type. Initialize must run before GetBuff or
 * ReturnBuff because it allocates the array of per-type free lists. GetBuff pops a pooled instance
 * from the head of its type's list or builds a new one tagged with the type. ReturnBuff pushes a
 * finished buff back onto the head through its mNext link.
 */
using UnityEngine;

public class BuffManager
{
    /// <summary>
    /// One singly linked free-list head per BuffType, indexed by the enum value.
    /// </summary>
    private BaseBuff[]  mBuffs ;

    private static BuffManager s_Instance ;
    public static BuffManager Instance
    {
        get
        {
            if ( s_Instance == null )
            {
                s_Instance = new BuffManager() ;
            }
            return s_Instance ;
        }
    }

    public void Initialize() 
    {
        mBuffs = new BaseBuff[(int)BaseBuff.BuffType.NUMTYPES];
        for (int i = 0 ; i < (int)BaseBuff.BuffType.NUMTYPES ; ++i )
        {
            mBuffs[i] = null ;
        }
    }

    public BaseBuff GetBuff(BaseBuff.BuffType type)
    {
        BaseBuff newBuff = null ;
        if (mBuffs[(int)type] != null)
        {
            newBuff = mBuffs[(int)type] ;
            // Unlinks the head; the popped buff's mNext still points at the next entry until
            // ReturnBuff overwrites it.
            mBuffs[(int)type] = newBuff.mNext ;
        }
        else
        {
            switch( type )
            {
                case BaseBuff.BuffType.SPEEDBOOST:
                    newBuff = new SpeedBoostBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.SPEEDBOOST);
                    break ;

                case BaseBuff.BuffType.SHIELD:
                    newBuff = new ShieldBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.SHIELD);
                    break ;

                case BaseBuff.BuffType.STAMINA:
                    newBuff = new StaminaBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.STAMINA);
                    break ;

                case BaseBuff.BuffType.LAUNCH:
                    newBuff = new LaunchBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.LAUNCH);
                    break ;

                case BaseBuff.BuffType.LAUNCHFAIL:
                    newBuff = new LaunchFailBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.LAUNCHFAIL);
                    break ;

                case BaseBuff.BuffType.TUTORIAL:
                    newBuff = new TutorialBuff() ;
                    newBuff.SetBuffType(BaseBuff.BuffType.TUTORIAL);
                    break ;

                // DODGE has no case here, so a request for it returns null.
                default:
                    break ;
            }
        }

        return newBuff ;
    }

    public void ReturnBuff(BaseBuff buff)
    {
        // The buff's own tag picks the list, which is why each new buff is tagged with SetBuffType
        // when built.
        int typeIndex = (int)buff.GetBuffType() ;
        buff.mNext = mBuffs[typeIndex] ;
        mBuffs[typeIndex] = buff ;
    }
}
