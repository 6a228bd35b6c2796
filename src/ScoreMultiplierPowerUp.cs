/*
 * Timed power-up that sets the controller's score multiplier to _multiplier while active and to 1
 * when it ends.
 */
using UnityEngine;

public class ScoreMultiplierPowerUp : TimeBasedPowerUp
{
    [SerializeField]
    private int _multiplier = 2;

    public override void StartEffect(MovementController controller)
    {
        controller.ScoreMultiplier = _multiplier;
    }

    public override void EndEffect(MovementController controller)
    {
        controller.ScoreMultiplier = 1;
    }
}
