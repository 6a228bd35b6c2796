/*
 * Timed power-up that starts flight, saving the main camera's field of view on start and restoring
 * it on end.
 */
using UnityEngine;

public class UltraSpeedPowerUp : TimeBasedPowerUp
{
    private float _cameraFov;

    public override void StartEffect(MovementController controller)
    {
        controller.StartFly();

        if (Camera.main != null)
        {
            _cameraFov = Camera.main.fieldOfView;
        }
    }

    public override void EndEffect(MovementController controller)
    {
        controller.EndFly();

        if (Camera.main != null)
        {
            Camera.main.fieldOfView = _cameraFov;
        }
    }

    public override void UpdateEffect(MovementController controller, float progress)
    {
        if (Camera.main != null)
        {
            // Value is 1 at progress 0 and 1 and 0 at 0.5, so the view widens to 100 mid-effect
            // and returns; at 0.25 with a saved 60 it is 90.
            float value = Mathf.Pow((progress - 0.5f) * 2.0f, 2.0f);
            Camera.main.fieldOfView = Mathf.Lerp(100.0f, _cameraFov, value);
        }
    }
}
