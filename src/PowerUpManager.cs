/// <summary>
/// PowerUpManager
/// Stepped with the simulation beside ProjectileManager and cleared when a round or battle ends.
/// No code places a power-up in the arena, so there is never one to step, draw or clear.
/// </summary>
public class PowerUpManager
{
	// Singleton operation
	private static PowerUpManager s_Instance = null;
	public static PowerUpManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new PowerUpManager();
			}
			return s_Instance;
		}
	}

	public void Initialize()
	{
	}

	public void StartUpdate()
	{
	}

	public void Update(float dTime)
	{
	}

	public void EndUpdate()
	{
	}

	public void SetInterpolatedPos(float t)
	{
	}

	public void Clear()
	{
	}
}
