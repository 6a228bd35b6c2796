using UnityEngine;

/// <summary>
/// A power-up whose effect lasts its active time; each upgrade level adds to it.
/// </summary>
public abstract class TimeBasedPowerUp : PowerUp
{
    [SerializeField]
    private float _activeTime = 10.0f;

    [SerializeField]
    private float _extraTimePerLevel = 2.0f;

    /// <summary>
    /// Base time plus the upgrades and the equipped pet's extra time; a null profile gives the
    /// base time.
    /// </summary>
    public float GetActiveTime(PlayerProfile profile)
    {
        if (profile == null)
        {
            return _activeTime;
        }

        float time = _activeTime + _extraTimePerLevel * profile.GetPowerUpUpgradeLevel(this);
        PetData pet = profile.GetEquippedPet();
        if (pet != null)
        {
            time += pet.Ability.GetPowerUpExtraTime(this);
        }

        return time;
    }

    public abstract void StartEffect(MovementController controller);

    /// <summary>
    /// Called every frame of the effect; progress runs from 0 to 1 over the active time.
    /// </summary>
    public virtual void UpdateEffect(MovementController controller, float progress)
    {
    }

    public abstract void EndEffect(MovementController controller);
}
