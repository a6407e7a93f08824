/*
 * Middle-part type with no members of its own; it types the Disk slot.
 */
using UnityEngine;

public class BladeDisk : BladePart
{
    
    public BladeDisk()
    {
    }
}
