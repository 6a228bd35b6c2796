using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies the power-ups used on the hero and runs each time-based effect for its active time in
/// game time, so pausing also stops the timers. Sits on the hero, next to its MovementController.
/// </summary>
public class PowerUpController : MonoBehaviour
{
    private class ActivePowerUp
    {
        public TimeBasedPowerUp PowerUp;
        public float Time;
        public float Elapsed;
    }

    public event Action<TimeBasedPowerUp, float> EventPowerUpTimeChange;
    public event Action<SingleUsePowerUp> EventSingleUsePowerUpUsed;
    public event Action<TimeBasedPowerUp> EventTimeBasedPowerUpUsed;
    public event Action<TimeBasedPowerUp> EventTimeBasedPowerUpEnded;

    private MovementController _movementController;
    private readonly List<ActivePowerUp> _active = new List<ActivePowerUp>();

    private void Start()
    {
        _movementController = GetComponent<MovementController>();
    }

    public void Use(PowerUp powerUp)
    {
        SingleUsePowerUp singleUse = powerUp as SingleUsePowerUp;
        if (singleUse != null)
        {
            singleUse.Apply(_movementController);
            if (EventSingleUsePowerUpUsed != null)
            {
                EventSingleUsePowerUpUsed(singleUse);
            }
            return;
        }

        TimeBasedPowerUp timeBased = (TimeBasedPowerUp)powerUp;
        float time = timeBased.GetActiveTime(RunnerApp.Instance != null ? RunnerApp.Instance.PlayerProfile : null);

        // The same kind used again while running starts its time over instead of stacking, since
        // the effects set values rather than add to them.
        ActivePowerUp running = _active.Find(a => a.PowerUp.GetType() == timeBased.GetType());
        if (running != null)
        {
            running.Time = time;
            running.Elapsed = 0.0f;
            if (EventPowerUpTimeChange != null)
            {
                EventPowerUpTimeChange(running.PowerUp, 0.0f);
            }
            return;
        }

        _active.Add(new ActivePowerUp { PowerUp = timeBased, Time = time });
        timeBased.StartEffect(_movementController);
        if (EventTimeBasedPowerUpUsed != null)
        {
            EventTimeBasedPowerUpUsed(timeBased);
        }
    }

    /// <summary>
    /// The hero crashed: every running effect ends now.
    /// </summary>
    public void CollisionOccurred()
    {
        while (_active.Count > 0)
        {
            End(_active[0]);
        }
    }

    private void Update()
    {
        for (int i = 0; i < _active.Count; i++)
        {
            ActivePowerUp active = _active[i];
            active.Elapsed += GameTime.DeltaTime;
            float progress = active.Time > 0.0f ? Mathf.Clamp01(active.Elapsed / active.Time) : 1.0f;

            active.PowerUp.UpdateEffect(_movementController, progress);
            if (EventPowerUpTimeChange != null)
            {
                EventPowerUpTimeChange(active.PowerUp, progress);
            }

            if (progress >= 1.0f)
            {
                End(active);
                i--;
            }
        }
    }

    private void End(ActivePowerUp active)
    {
        _active.Remove(active);
        active.PowerUp.EndEffect(_movementController);
        if (EventTimeBasedPowerUpEnded != null)
        {
            EventTimeBasedPowerUpEnded(active.PowerUp);
        }
    }
}
