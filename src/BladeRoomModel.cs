using UnityEngine;

/// <summary>
/// Shared state of the blade room: whether the player chooses or modifies a blade ("change") and
/// the blade shown ("bladeChange").
/// </summary>
public class BladeRoomModel : EventDispatcher
{
	/// <summary>
	/// The blade shown: its three parts and their summed stats.
	/// </summary>
	public class Blade
	{
		public BladePart top;
		public BladePart middle;
		public BladePart bottom;
		public BladeManager.BladeStats stats = new BladeManager.BladeStats();
	}

	private static BladeRoomModel s_Instance;

	public static BladeRoomModel Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new BladeRoomModel();

			return s_Instance;
		}
	}

	private string _state = "chooseBlade";
	private Blade _currentBlade = new Blade();

	/// <summary>
	/// "chooseBlade" or "modifyBlade".
	/// </summary>
	public string State
	{
		get { return _state; }
		set
		{
			_state = value;
			DispatchEvent(CHANGE);
		}
	}

	public Blade CurrentBlade
	{
		get { return _currentBlade; }
	}

	/// <summary>
	/// Reads the blade shown by the room's ChooseBlade; the current state must be the blade room.
	/// </summary>
	public void ChangeBlade()
	{
		ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

		_currentBlade.top = chooseBlade.GetCurrentTop();
		_currentBlade.middle = chooseBlade.GetCurrentMiddle();
		_currentBlade.bottom = chooseBlade.GetCurrentBottom();
		chooseBlade.GetCurrentStats(_currentBlade.stats);

		DispatchEvent("bladeChange");
	}
}
