/*
 * Bottom-part type with no members of its own; it types the Driver slot.
 */
using UnityEngine;

public class BladeDriver : BladePart {

	
	public BladeDriver()
    {
    }
}
