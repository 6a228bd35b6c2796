/// <summary>
/// Values shared by the runner's physics code.
/// </summary>
public static class RunnerUtil
{
    // Every layer except 9, the pickups (coins) that the magnet and collector search for, so the
    // player's raycasts pass through them.
    public const int PlayerCollisionMask = ~(1 << 9);
}
