/*
 * Base for minigames: subclasses supply GetScore and call FireDone to raise Done, and IsInTutorial
 * reports whether the current BattleState is in its tutorial.
 */
using System;
using UnityEngine;

public abstract class Minigame : MonoBehaviour
{
    public event EventHandler Done;
    
    public abstract float GetScore();
    
    protected void FireDone()
    {
        if (Done != null)
            Done(this, EventArgs.Empty);
    }

    protected virtual bool IsInTutorial() {
	    BattleState currentState = GameStateManager.Instance.GetCurrentState() as BattleState;
	    return currentState != null && currentState.IsInTutorial();
    }
}
