/*
 * Runs a prize wheel of ten 36-degree segments and reports the discount of the segment it stops on
 * through SpinStopped. Awake shows only the spin button and sorts the valid region numbers.
 * StartSpin and StopSpin swap between the spin and stop buttons, and Update turns the wheel while
 * it spins. When the spin ends, StopSpin moves a stop on an invalid segment to the next valid one,
 * then lights that segment and plays the effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WheelSpinController : MonoBehaviour {
    [SerializeField]
    private SFXData _stopSound;
    [SerializeField]
    private Transform _wheel;
    [SerializeField]
    private Transform _needle;
    [SerializeField]
    private UIImageButton _spinButton;
    [SerializeField]
    private UIImageButton _stopButton;
    [SerializeField]
    private float _spinSpeed = 20;
    [SerializeField]
    private ParticleSystem _particleEffect;

    [Serializable]
    public class WheelRegion
    {
        /// <summary>
        /// Segment index from 0 to 9, counted in 36-degree steps of the wheel's z angle.
        /// </summary>
        public int Region;
        public GameObject Light;
        public int Discount;
    }

    [SerializeField]
    private List<WheelRegion> _validRegions;

    public Action<int> SpinStopped;

    //Cache and optimizations
    private List<int> _sortedValidRegions;

    private float _wheelAngle;

    //Constants and shortcuts
    public static readonly int AngDivisions = 10;
    public static readonly int AreaAng = 360 / AngDivisions;

    private bool _spinStarted;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Awake()
    {
        _spinButton.gameObject.SetActive(true);
        _stopButton.gameObject.SetActive(false);

        _sortedValidRegions = new List<int>(_validRegions.Count);
        foreach (var region in _validRegions)
        {
            _sortedValidRegions.Add(region.Region);
        }
        _sortedValidRegions.Sort();
    }

    private void Update()
    {
        if (_spinStarted)
        {
            // Turns by _spinSpeed degrees in the negative z direction each frame, without scaling
            // by frame time.
            _wheel.Rotate(0, 0, -_spinSpeed);
            // The needle follows the angle inside the current segment, from 0 to 36 degrees.
            _needle.localEulerAngles = new Vector3(0, 0, _wheel.rotation.eulerAngles.z % AreaAng);
        }
    }

    private int CurrentRegion()
    {
        // Rounds to the nearest segment centre: 350 degrees gives 9.72, which rounds to 10 and
        // wraps to 0.
        int region = Mathf.RoundToInt(_wheel.rotation.eulerAngles.z/AreaAng);
        if (region == AngDivisions)
        {
            region = 0;
        }
        return region;
    }

    /// <summary>
    /// Returns the first valid region at or after the given one; past the last valid one it wraps
    /// to the first.
    /// </summary>
    private int NextValidRegion(int region)
    {
        // With valid regions 2, 5 and 8, region 6 gives 8 and region 9 wraps to 2.
        foreach (var valid in _sortedValidRegions)
        {
            if (region <= valid)
            {
                return valid;
            }
        }
        return _sortedValidRegions[0];
    }

    private float AngleInsideRegion(int region)
    {
        float central = region*AreaAng;
        float variation = AreaAng / 2.0f;
        // Region 3 gives an angle between 90 and 125 around its centre of 108.
        return UnityEngine.Random.Range(central - variation, central + variation -1);
    }

    private void StartSpin()
    {
        if (!_spinStarted)
        {
            _spinStarted = true;
            _spinButton.gameObject.SetActive(false);
            _stopButton.gameObject.SetActive(true);
        }
    }

    private WheelRegion SelectedRegion(int region)
    {
        foreach (var regionObj in _validRegions)
        {
            if (region == regionObj.Region)
            {
                return regionObj;
            }
        }
        return null;
    }


    private void StopSpin()
    {
        if (_spinStarted)
        {
            _spinStarted = false;
            _particleEffect.Play();
            // The segment where the wheel actually stopped, which is moved on to a valid one if
            // needed.
            var current = CurrentRegion();

            var next = NextValidRegion(current);

            _needle.localEulerAngles = Vector3.zero;
            // Only a stop on an invalid segment moves the wheel, to a random angle inside the
            // chosen segment.
            if (current != next)
            {
                var selectedAngle = AngleInsideRegion(next);
                _wheel.localEulerAngles = new Vector3(0, 0, selectedAngle);
            }
            Singleton<SoundManager>.Instance.PlaySoundEffect(_stopSound, 1f);

            // next comes from the same valid list, so a match exists.
            var selectedRegion = SelectedRegion(next);
            selectedRegion.Light.SetActive(true);
            if (SpinStopped != null)
            {
                SpinStopped(selectedRegion.Discount);
            }

        }
    }
}
