/*
 * Each frame shows or hides Target depending on whether a chosen value has reached 1. The value
 * comes from player 1's local blade or player 2's remote blade, and Invert flips the result.
 */
using UnityEngine;

public class ValueTracker : MonoBehaviour {

	public GameObject Target;
	public enum ValueSource {
		Spirit,
		HitPoints,
		Ability1,
		SpiritDamage,
		Win1,
		Win2
	}

	public ValueSource Source;
	public bool Invert;
	public int Player = 1;
	
	private BeyBlade GetBlade() {
		if ( Player == 1 )
			return BladeManager.Instance.GetLocalBlade();
		if ( Player == 2 )
			return BladeManager.Instance.GetRemoteBlade();
		return null;
	}

	private float GetValue() {
		BeyBlade blade = GetBlade();
		// Any other Player number, or a missing blade, gives 0 even for the win sources, so Target
		// is hidden unless Invert is set.
		if ( blade == null ) 
			return 0;

		switch( Source ) {
		case ValueSource.Spirit:
			return blade.Attributes.GetSpirit();
		case ValueSource.HitPoints:
			return blade.Attributes.GetHitPoints();
		case ValueSource.Ability1:
			return blade.Attributes.GetAbilityCharge();
		case ValueSource.SpiritDamage:
			// Spirit damage is turned around, so it counts as full only at a damage of 0 or below.
			return 1 - blade.Attributes.GetSpiritDamage();
		case ValueSource.Win1:
			return MatchManager.Instance.GetPlayerWins(Player) > 0 ? 1 : 0;
		case ValueSource.Win2:
			return MatchManager.Instance.GetPlayerWins(Player) > 1 ? 1 : 0;
		}
		return 0;
	}

	// Update is called once per frame
	private void Update () {
		float value = GetValue();
		bool active = value >= 1;
		if ( Invert )
			active = !active;

		if ( Target != null )
			Target.SetActive(active);
	}
}
