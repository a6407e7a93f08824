/*
 * Base for the game's states: subclasses override StartState, Update and EndState and the Simulate
 * variants, which are all no-ops here, while the type is assigned from outside through
 * SetStateType and read back through Type.
 */
using UnityEngine;

public class BaseState {


    public enum StateType {
        CHOOSEBLADE,
        BLADESELECTOR,
        LAUNCH,
        BATTLE,
        RESULTS,
        MULTIPLAYERSETUP,
        GAMETYPE,
        BATTLEINTRO,
      SCAN,
      BATTLE_HISTORY,
        INTRO,
        SCAN_UNLOCK,
        STORE,
        CHOOSEOPPONENT,
    SINGLEPLAYERSETUP,
        TOURNAMENTMENU,
        AVATARTRACKRESULTS,
        /// <summary>
        /// Kept last, so its value equals the number of states listed above it.
        /// </summary>
        NUMSTATES,
    };

    private StateType mType;

    public BaseState() {
    }

    public BaseState.StateType Type { get { return mType; } }

    public void SetStateType(BaseState.StateType type) {
        mType = type;
    }

    public virtual void Update(float dTime) {}

    public virtual void StartState(int parameter) {}
    public virtual void EndState() {}

    public virtual void SimulateStartState(int parameter) { }
    public virtual void SimulateEndState() { }
    public virtual void SimulateUpdate(float dTime) { }

}
