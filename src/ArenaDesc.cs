using UnityEngine;

/// <summary>
/// One stadium. Id is also its scan code; Thumbnail and Background name art under
/// UI/ArenaIcons/; Unlocked arenas are owned from the first start.
/// </summary>
public class ArenaDesc : ScriptableObject
{
	public int Id;
	public string ArenaName;
	public string Thumbnail;
	public string Background;
	public Color LightColor = Color.white;
	public Cubemap ArenaEnveMap;
	public bool Unlocked;
}
