using UnityEngine;

/// <summary>
/// Game clock: the frame time, or 0 while the game is paused. Pausing leaves Unity's own time running.
/// </summary>
public static class GameTime
{
    public static bool IsPaused { get; private set; }

    public static float DeltaTime
    {
        get { return IsPaused ? 0f : Time.deltaTime; }
    }

    public static void Pause()
    {
        IsPaused = true;
    }

    public static void Resume()
    {
        IsPaused = false;
    }
}
