/*
 * Timed power-up: sets the controller's extra jump speed to the serialized amount on start and to
 * zero on end.
 */
using UnityEngine;

public class ExtraJumpSpeedPowerUp : TimeBasedPowerUp
{
    [SerializeField]
    private int _extraJumpSpeed = 5;

    public override void StartEffect(MovementController controller)
    {
        controller.ExtraJumpSpeed = _extraJumpSpeed;
    }

    public override void EndEffect(MovementController controller)
    {
        controller.ExtraJumpSpeed = 0;
    }
}
