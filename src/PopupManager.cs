/// <summary>
/// PopupManager
/// Updated every frame, paused or not. No code shows a popup through it, so it holds nothing.
/// </summary>
public class PopupManager
{
    // Singleton operation
    private static PopupManager s_Instance = null;
    public static PopupManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new PopupManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
    }

    public void Update(float dTime)
    {
    }
}
