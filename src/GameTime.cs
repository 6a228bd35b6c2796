using UnityEngine;

/// <summary>
/// Game clock: the frame time, or 0 while the game is paused. Pausing leaves Unity's own time running.
/// </summary>
public static class GameTime
{
    private static bool _paused;

    public static float DeltaTime
    {
        get { return _paused ? 0f : Time.deltaTime; }
    }

    public static void Pause()
    {
        _paused = true;
    }

    public static void Resume()
    {
        _paused = false;
    }
}
