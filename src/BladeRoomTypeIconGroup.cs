/*
 * Switches which of four type icons is highlighted: each SetAs method activates exactly one icon
 * and fades the other three. Reset collapses all four to zero size so they grow back in on the
 * following frames.
 */
using UnityEngine;

public class BladeRoomTypeIconGroup : MonoBehaviour {

    public BladeRoomTypeIcon AttackIcon;
    public BladeRoomTypeIcon DefenseIcon;
    public BladeRoomTypeIcon BalancedIcon;
    public BladeRoomTypeIcon StaminaIcon;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetAsAttack() {
        AttackIcon.SetAsActive(true);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(false);
    }
    public void SetAsDefense() {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(true);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(false);
    }
    public void SetAsBalanced() {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(true);
        StaminaIcon.SetAsActive(false);
    }
    public void SetAsStamina() {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(true);
    }

    /// <summary>
    /// Targets are left as they are, so each icon regrows to the size its last SetAsActive chose.
    /// </summary>
    public void Reset() {
        AttackIcon.Reset();
        DefenseIcon.Reset();
        BalancedIcon.Reset();
        StaminaIcon.Reset();
    }
}
