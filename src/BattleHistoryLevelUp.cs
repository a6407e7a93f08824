/*
 * Shows a level number by writing the integer as text into the serialized levelUpText label.
 */
using UnityEngine;
using URandom = UnityEngine.Random;

public class BattleHistoryLevelUp : MonoBehaviour
{
    [SerializeField]    private UnityEngine.UI.Text levelUpText;

    //----------------------------------------------------------------------
    public void SetLevel( int level )
    {
        levelUpText.text = level.ToString();
    }
    public void Open(float delay,bool autoOpen,int index)
    {

    }
}
