/// <summary>
/// A power-up whose effect happens at once when used.
/// </summary>
public abstract class SingleUsePowerUp : PowerUp
{
    public abstract void Apply(MovementController controller);
}
