/*
 * Timed power-up that raises the controller's MaxJumps to _jumpCount while active and sets it back
 * to 1 when it ends.
 */
using UnityEngine;

public class MultiJumpPowerUp : TimeBasedPowerUp
{
    [SerializeField]
    private int _jumpCount = 2;

    public override void StartEffect(MovementController controller)
    {
        controller.MaxJumps = _jumpCount;
    }

    public override void EndEffect(MovementController controller)
    {
        controller.MaxJumps = 1;
    }
}
