/*
 * Relays gameplay notifications to the active missions and reacts to their completion. Gameplay
 * code calls the On* methods, which reset missions whose reset conditions match and raise the
 * matching events; missions subscribe to those events through Register when their set is
 * activated. When a mission completes, the controller announces it, moves the profile to the next
 * mission set once every mission in the current one is done, and saves the game.
 */
using System;

public class MissionsController : Manager<MissionsController>, IMissionGameEvents
{
    private PlayerProfile _playerProfile;

    public event Action<PowerUp> CollectedPowerUp;
    public event Action<int> CollectedCoin;
    public event Action PlayerDodge;
    public event Action PlayerJump;
    public event Action PlayerSlide;
    public event Action PlayerShoot;
    public event Action<float> ScoreAdded;
    public event Action<Destructable> DestroyedObstacle;
    public event Action<StoreItemData> BoughtItem;
    public event Action<int> SpentCoins;
    public event Action<PowerUp> UsedPowerUp;
    public event Action<int> FriendBeaten;

    /// <summary>
    /// Wires each mission to this controller's game events and to its completion;
    /// DeactivateMissionSet removes exactly these subscriptions and must be given the same set.
    /// </summary>
    private void ActivateMissionSet(MissionSet missionSet)
    {
        foreach (var mission in missionSet.Missions)
        {
            mission.Register(this);
            mission.Completed += OnMissionCompleted;
            mission.ProgressUpdate += OnMissionProgressUpdate;
        }
    }

    private void DeactivateMissionSet(MissionSet missionSet)
    {
        foreach (var mission in missionSet.Missions)
        {
            mission.Unregister(this);
            mission.Completed -= OnMissionCompleted;
            mission.ProgressUpdate -= OnMissionProgressUpdate;
        }
    }

    private void CheckResetConditions(MissionData.ResetConditions resetConditions)
    {
        if (_playerProfile == null) return;

        if (_playerProfile.CurrentMissionSet == null) return;

        foreach (var mission in _playerProfile.CurrentMissionSet.Missions)
        {
            // The conditions are flags, so a mission resets when its flags share any bit with the
            // requested one; finished missions keep their progress.
            if (!mission.IsCompleted && (mission.MissionData.MissionResetConditions & resetConditions) != 0)
            {
                mission.Reset();
            }
        }
    }


    public event Action<IMission> MissionCompleted;
    public event Action<MissionSet> MissionSetCompleted;

    /// <summary>
    /// Only subscribed through ActivateMissionSet, which runs after _playerProfile is set, so the
    /// profile is not null here.
    /// </summary>
    private void OnMissionCompleted(IMission mission)
    {
        if (MissionCompleted != null)
        {
            MissionCompleted(mission);
        }

        if (_playerProfile.CurrentMissionSet.IsAllCompleted)
        {
            // The finished set is deactivated and reported before CompleteCurrentMissionSet, then
            // CurrentMissionSet is read again and activated when present. Unsubscribing here does
            // not disturb the event call in progress, since a C# delegate invokes a snapshot of
            // its list.
            DeactivateMissionSet(_playerProfile.CurrentMissionSet);

            if (MissionSetCompleted != null)
            {
                MissionSetCompleted(_playerProfile.CurrentMissionSet);
            }
            
            _playerProfile.CompleteCurrentMissionSet();

            if (_playerProfile.CurrentMissionSet != null)
            {
                ActivateMissionSet(_playerProfile.CurrentMissionSet);
            }
        }

        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.SaveGame();
        }
    }

    private void OnMissionProgressUpdate(IMission mission)
    {
    }

    private void Start()
    {
        if (RunnerApp.Instance != null)
        {
            _playerProfile = RunnerApp.Instance.PlayerProfile;
        }

        if (_playerProfile != null && _playerProfile.CurrentMissionSet != null)
        {
            ActivateMissionSet(_playerProfile.CurrentMissionSet);

            // Runs after activation; unfinished missions whose conditions include RunStart are
            // reset each time this controller starts.
            CheckResetConditions(MissionData.ResetConditions.RunStart);
        }
    }

    protected override void OnDestroy()
    {
        // Removes the missions' handlers so they stop calling into this destroyed controller.
        if (_playerProfile != null && _playerProfile.CurrentMissionSet != null)
        {
            DeactivateMissionSet(_playerProfile.CurrentMissionSet);
        }

        base.OnDestroy();
    }

    public void OnCollectedPowerUp(PowerUp powerUp)
    {
        if (CollectedPowerUp != null)
        {
            CollectedPowerUp(powerUp);
        }
    }

    /// <summary>
    /// The direction and grounded flag are dropped because PlayerDodge carries no arguments; jump
    /// and slide do the same.
    /// </summary>
    public void OnPlayerDodge(RunnerEnums.Direction direction, bool isGrounded)
    {
        if (PlayerDodge != null)
        {
            PlayerDodge();
        }
    }

    public void OnPlayerJump(bool special, float extraSpeed)
    {
        if (PlayerJump != null)
        {
            PlayerJump();
        }
    }

    public void OnPlayerSlide(float slideTime, bool isGrounded)
    {
        if (PlayerSlide != null)
        {
            PlayerSlide();
        }
    }

    public void OnPlayerShoot()
    {
        if (PlayerShoot != null)
        {
            PlayerShoot();
        }
    }

    public void OnCollectedCoin(int amount)
    {
        // Resets run before the coin event is raised, so a mission reset here still counts this
        // coin.
        CheckResetConditions(MissionData.ResetConditions.CollectCoin);

        if (CollectedCoin != null)
        {
            CollectedCoin(amount);
        }
    }

    public void OnScoreAdded(float score)
    {
        if (ScoreAdded != null)
        {
            ScoreAdded(score);
        }
    }

    public void OnObstacleDestroyed(Destructable obstacle)
    {
        if (DestroyedObstacle != null)
        {
            DestroyedObstacle(obstacle);
        }
    }

    public void OnBoughtItem(StoreItemData itemData)
    {
        if (BoughtItem != null)
        {
            BoughtItem(itemData);
        }
    }

    public void OnSpentCoins(int amount)
    {
        if (SpentCoins != null)
        {
            SpentCoins(amount);
        }
    }

    public void OnUsedPowerUp(PowerUp powerUp)
    {
        if (UsedPowerUp != null)
        {
            UsedPowerUp(powerUp);
        }
    }

    public void OnFriendBeaten(int score)
    {
        if (FriendBeaten != null)
        {
            FriendBeaten(score);
        }
    }
}
