/// <summary>
/// Length of one simulation step, the same as TimingManager's fixed step.
/// </summary>
public static class NetSimManager
{
	public const float FixedUpdateTime = TimingManager.kFixedUpdateTime;
}
