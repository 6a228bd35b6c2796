/*
 * Describes one pet as a ScriptableObject: its tier, localization keys for its name and texts,
 * ability settings, sound, and the Resources paths of its prefabs. Equip ties it to a
 * PlayerProfile, granting one copy if the player owns none before marking it equipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PetData : ScriptableObject
{
    /// <summary>
    /// PetManager's egg chance tables and TierColor key on these values.
    /// </summary>
    public enum PetTier
    {
        Common,
        Rare,
        SuperRare,
        Legend,
    }

    [Serializable]
    public class PetAbility
    {
        /// <summary>
        /// Pairs a timed power-up with the extra time that GetPowerUpExtraTime returns for it.
        /// </summary>
        [Serializable]
        private class PowerUpTimeSum
        {
            [SerializeField]
            private TimeBasedPowerUp _powerUp;

            [SerializeField]
            private float _extraTime;

            public TimeBasedPowerUp PowerUp
            {
                get { return _powerUp; }
            }

            public float ExtraTime
            {
                get { return _extraTime; }
            }
        }

        [SerializeField]
        private bool _doubleJump;

        [SerializeField]
        private bool _faster;

        [SerializeField]
        private float _scoreMultiplierSum;

        [SerializeField]
        private float _coinCollectChance;

        [SerializeField]
        private int _freeRevives;

        [SerializeField]
        private float _receivePowerUpTime;

        [SerializeField]
        private PowerUp _receivePowerUp;

        [SerializeField]
        private bool _headStart;

        [SerializeField]
        private List<PowerUpTimeSum> _powerUpTimeSum;

        /// <summary>
        /// Returns the extra time of the first entry whose power-up is the same object as the
        /// argument, or 0 when none matches; an entry for one asset with 5 gives 5 for that asset
        /// and 0 for any other.
        /// </summary>
        public float GetPowerUpExtraTime(TimeBasedPowerUp powerUp)
        {
            PowerUpTimeSum sum =
                _powerUpTimeSum.Find((PowerUpTimeSum p) => { return p.PowerUp == powerUp; });
            if (sum != null)
            {
                return sum.ExtraTime;
            }

            return 0.0f;
        }

        public bool DoubleJump
        {
            get { return _doubleJump; }
        }

        public bool Faster
        {
            get { return _faster; }
        }

        public float ScoreMultiplierSum
        {
            get { return _scoreMultiplierSum; }
        }

        public float CoinCollectChance
        {
            get { return _coinCollectChance; }
        }

        public int FreeRevives
        {
            get { return _freeRevives; }
        }

        public float ReceivePowerUpTime
        {
            get { return _receivePowerUpTime; }
        }

        public PowerUp ReceivePowerUp
        {
            get { return _receivePowerUp; }
        }

        public bool HeadStart
        {
            get { return _headStart; }
        }
    }

    /// <summary>
    /// Stored as resource paths; each prefab property calls Resources.Load on every access and
    /// yields null when nothing loadable as a GameObject is found at that path.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private string _petPrefabName;

    [SerializeField]
    [HideInInspector]
    private string _petUIPrefabName;

    [SerializeField]
    [HideInInspector]
    private string _petPreviewPrefabName;

    [SerializeField]
    private PetTier _tier;

    [SerializeField]
    private string _name;

    [SerializeField]
    private string _details;

    [SerializeField]
    private string _description;

    [SerializeField]
    private PetAbility _petAbility;

    [SerializeField]
    private SFXData _sound;

    [SerializeField]
    private float _soundPitch = 1.0f;

    public GameObject PetPrefab
    {
        get { return Resources.Load(_petPrefabName) as GameObject; }
    }

    public GameObject PetUIPrefab
    {
        get { return Resources.Load(_petUIPrefabName) as GameObject; }
    }

    public GameObject PetPreviewPrefab
    {
        get { return Resources.Load(_petPreviewPrefabName) as GameObject; }
    }

    public PetTier Tier
    {
        get { return _tier; }
    }

    public PetAbility Ability
    {
        get { return _petAbility; }
    }

    public SFXData Sound
    {
        get { return _sound; }
    }

    public float SoundPitch
    {
        get { return _soundPitch; }
    }

    public string Name
    {
        // The stored strings are keys passed to Localization.Localize on each read.
        get { return Localization.Localize(_name); }
    }

    public string Details
    {
        get { return Localization.Localize(_details); }
    }

    public string Description
    {
        get { return Localization.Localize(_description); }
    }


    /// <summary>
    /// Returns false and changes nothing when the pet is already equipped; otherwise makes sure at
    /// least one copy is owned, marks it equipped and returns true.
    /// </summary>
    public bool Equip(PlayerProfile profile)
    {
        if (profile.IsPetEquipped(this))
        {
            return false;
        }

        if (profile.PetCount(this) == 0)
        {
            profile.CollectPet(this, 1);
        }

        profile.SetPetEquipped(this, true);

        return true;
    }
}
