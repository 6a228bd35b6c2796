/*
 * Timed power-up that enables the scene's MagnetController while active; the controller is found
 * on first start and cached.
 */
using UnityEngine;

public class MagnetPowerUp : TimeBasedPowerUp
{
    private MagnetController _magnetController;

    public override void StartEffect(MovementController controller)
    {
        if (_magnetController == null)
        {
            _magnetController = FindObjectOfType(typeof (MagnetController)) as MagnetController;
        }

        _magnetController.enabled = true;
    }

    public override void EndEffect(MovementController controller)
    {
        // Relies on StartEffect having cached the controller first.
        _magnetController.enabled = false;
    }
}
