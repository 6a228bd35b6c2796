/*
 * Blinks an object's eyes by alternating open and closed phases, each lasting a random time from
 * its own min–max range, and writes the new state to the material's eye shader value whenever a
 * phase ends.
 */
using UnityEngine;

public class EyeAnimator : MonoBehaviour
{
    [SerializeField]
    private float _timeOpenedMin = 2;
    [SerializeField]
    private float _timeClosedMin = 0.2f;
    [SerializeField]
    private float _timeOpenedMax = 4;
    [SerializeField]
    private float _timeClosedMax = 0.3f;

    /// <summary>
    /// Starts false, so the first phase after Start is the closed one, timed by the _timeClosed
    /// value Start draws.
    /// </summary>
    bool _stateOpened;
    float _currentTime;
    float _timeOpened;
    float _timeClosed;

    void Start()
    {
        _timeOpened = Random.Range(_timeOpenedMin, _timeOpenedMax);
        _timeClosed = Random.Range(_timeClosedMin, _timeClosedMax);
    }

    void Update()
    {
        if (_stateOpened)
        {
            // Time is added before the comparison and the counter is set to zero on each switch,
            // so any overshoot past the limit is dropped.
            if ((_currentTime += GameTime.DeltaTime) > _timeOpened)
            {

                _stateOpened = false;
                _timeClosed = Random.Range(_timeClosedMin, _timeClosedMax);
                _currentTime = 0;
                // A shader value of 1 means closed and 0 means open.
                renderer.material.SetFloat("_EyeState", 1);
            }
        }
        else
        {
            if ((_currentTime += GameTime.DeltaTime) > _timeClosed)
            {
                _stateOpened = true;
                _timeOpened = Random.Range(_timeOpenedMin, _timeOpenedMax);
                _currentTime = 0;
                renderer.material.SetFloat("_EyeState", 0);
            }
        }
    }
}
