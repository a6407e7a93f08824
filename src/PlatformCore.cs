using UnityEngine;

public static class PlatformCore
{
    public static bool InitializeCore()
    {
        JobQueue.Instance.Initialize();           // Job Queue
        SaveLoadManager.Instance.Initialize();    // Save Load Manager
        VFXEffectManager.Instance.Initialize();   // Effect Manager
        // AudioManager must be set up before its first Update or PlayCue, because its caches and
        // parent object are made here.
        AudioManager.Instance.Initialize();       // Audio Manager
        SpineAnimManager.Instance.Initialize();   // Spine Anim Manager
        DialogManager.Instance.Initialize();      // Dialog Manager
        InputManager.Instance.Initialize();       // Input Manager
        NotificationManager.Instance.Initialize();// Notification Manager

        return true;
    }

    public static void UpdateCore(float dTime)
    {
        JobQueue.Instance.Update(dTime);                    // Job queue
        SaveLoadManager.Instance.Update(dTime);             // Save Load
        VFXEffectManager.Instance.Update(dTime);            // Effects
        // This steps all cues, returns finished ones to the pool and clears the per-frame list.
        AudioManager.Instance.Update(dTime);                // Audio
        InputManager.Instance.Update(dTime);                // Game Input
    }

    /// <summary>
    /// Only the effect manager and job queue shut down here.
    /// </summary>
    public static void ShutdownCore()
    {
        VFXEffectManager.Instance.Shutdown();
        JobQueue.Instance.Shutdown();
    }
}
