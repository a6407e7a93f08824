using UnityEngine;

/// <summary>
/// State of the store dialog: the mode ("overview" or "confirmation") and the product being
/// bought. Setting Mode dispatches "change"; a confirmed purchase dispatches "purchaseMade".
/// </summary>
public class StoreModel : EventDispatcher
{
	private static StoreModel s_Instance;

	public static StoreModel Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new StoreModel();

			return s_Instance;
		}
	}

	// The product being bought: exactly one of arenaDesc, bladeConfiguration and purchasedPart is
	// set, and confirmBlade is true for a blade or a part (false for an arena).
	public ArenaDesc arenaDesc;
	public BladeConfiguration bladeConfiguration;
	public BladePart purchasedPart;
	public bool confirmBlade;
	public int price;

	private string _mode = "overview";

	public string Mode
	{
		get { return _mode; }
		set
		{
			_mode = value;
			DispatchEvent(CHANGE);
		}
	}
}
