/// <summary>
/// An object that takes damage when a projectile hits it.
/// </summary>
public interface IVulnerable
{
    void ApplyDamage(ProjectileController projectile);
}
