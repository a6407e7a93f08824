/// <summary>
/// SpineAnimManager
/// Set up with the core managers. Spirits drive their skeleton animations themselves, so there is
/// nothing for it to hold.
/// </summary>
public class SpineAnimManager
{
    // Singleton operation
    private static SpineAnimManager s_Instance = null;
    public static SpineAnimManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SpineAnimManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
    }
}
