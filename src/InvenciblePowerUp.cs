/// <summary>
/// Timed power-up that makes the movement controller invincible on start and clears it on end.
/// </summary>
public class InvenciblePowerUp : TimeBasedPowerUp
{
    public override void StartEffect(MovementController controller)
    {
        controller.Invencible = true;
    }

    public override void EndEffect(MovementController controller)
    {
        controller.Invencible = false;
    }
}
