/*
 * Keeps a follower object behind a target, at a distance driven by an animation curve. Each
 * LateUpdate, CalculateFollowTarget moves a curve time forward or backward and turns the curve
 * value into a distance between far and near, or far and the death distance. It then places the
 * goal behind the target along the target's forward and raises it by a height. The object eases
 * toward that goal in x and y and snaps to it in z. Life changes, run start, flight and revive set
 * the curve direction and duration and play matching sounds.
 */
using UnityEngine;

public class CharacterFollower : MonoBehaviour
{

    [SerializeField] private Transform _target;
    [SerializeField] private float _distanceFar = 9f;
    [SerializeField] private float _distanceNear = 1f;
    [SerializeField] private float _distanceDeath = 0.1f;
    [SerializeField] private float _height = 5f;
    [SerializeField] private float _followSmooth = 10f;
    [SerializeField] private float _xOffset = -0.4f;

    [SerializeField] private float _approachAnimCurveForwardTime;
    [SerializeField] private float _approachAnimCurveReverseTime;
    [SerializeField] private float _approachDeathAnimCurveForwardTime;
    [SerializeField] private AnimationCurve _approachAnimCurve;

    [SerializeField] private SFXData _approachStart;
    [SerializeField] private SFXData _approachEnd;
    [SerializeField] private SFXData _biteStart;

    private float _animTime;
    private float _direction;
    private float _curveTime;
    private Vector3 _targetPosition;
    private float _currentDistance;
    private float _distanceFactor;
    private bool _approachingDeath;
    private Renderer _rendererToDisable;
    private bool _ignoreY;

    private void Start()
    {
        _rendererToDisable = gameObject.GetComponentInChildren<Renderer>();

        _targetPosition = Vector3.zero;
        _currentDistance = _distanceFar;
        _curveTime = _approachAnimCurveForwardTime;
        CalculateFollowTarget();

        transform.position = _targetPosition;
    }

    private void LateUpdate()
    {
        CalculateFollowTarget();


        var xOffset = _approachingDeath ? 0f : _xOffset;

        // Lerp clamps its factor to 1, so with a smoothing of 10 any frame of 0.1 s or more snaps
        // straight to the goal.
        float wantedPositionX = Mathf.Lerp(transform.position.x, _targetPosition.x + xOffset, GameTime.DeltaTime * _followSmooth);
        float wantedPositionY = Mathf.Lerp(transform.position.y, _targetPosition.y, GameTime.DeltaTime * _followSmooth);
        transform.position = new Vector3(wantedPositionX, _ignoreY ? transform.position.y : wantedPositionY, _targetPosition.z);
    }

    private void CalculateFollowTarget()
    {
        float time, factor;
        // The curve needs at least one key, since its last key bounds the curve time.
        var lastAnimKeyframe = _approachAnimCurve[_approachAnimCurve.length - 1];
        time = lastAnimKeyframe.time;
        // Curve time moves by DeltaTime times direction divided by the duration. With a last key
        // at 1 and a duration of 2, a full approach takes 2 seconds. Direction starts at 0, so
        // nothing moves until an approach method runs.
        _animTime = Mathf.Clamp(_animTime += GameTime.DeltaTime * _direction / _curveTime, 0f, time);

        factor = _approachAnimCurve.Evaluate(_animTime);
        _currentDistance = Mathf.Lerp(_distanceFar, _approachingDeath ? _distanceDeath : _distanceNear, factor);
        // Height is added along the follower's own up vector, not the target's.
        _targetPosition = _target.position - _target.forward * _currentDistance + transform.up * _height;

        // The renderer is hidden only while retreating with a curve value below 0.1.
        _rendererToDisable.enabled = !(_direction == -1f && factor < 0.1f);
    }

    /// <summary>
    /// No lives left starts the death approach with the bite sound, one life starts the approach,
    /// and any other count retreats.
    /// </summary>
    public void OnLifeChanged(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            ApproachDeath();
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_biteStart, 1f);
            }
        }
        else if (remaningLifes == 1)
        {
            ApproachStart();
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_approachStart, 1f);
            }
        }
        else
        {
            ApproachEnd();
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_approachEnd, 1f);
            }
        }
    }

    public void OnFlyStart()
    {
        ApproachEnd();
        // While flying, the y position is held where it is.
        _ignoreY = true;
    }

    public void OnFlyEnd()
    {
        _ignoreY = false;
    }

    /// <summary>
    /// Snaps straight back to the far distance instead of easing there, and leaves the follower set
    /// to retreat.
    /// </summary>
    public void OnRevive(Vector3 spawnPos)
    {
        _approachingDeath = false;
        ApproachEnd();
        _animTime = 0f;
        _currentDistance = _distanceFar;
        CalculateFollowTarget();
        transform.position = _targetPosition;
    }

    private void ApproachStart()
    {
        _direction = 1f;
        _curveTime = _approachAnimCurveForwardTime;
    }

    private void ApproachEnd()
    {
        _direction = -1f;
        _curveTime = _approachAnimCurveReverseTime;
    }

    private void ApproachDeath()
    {
        _approachingDeath = true;
        _direction = 1f;
        _curveTime = _approachDeathAnimCurveForwardTime;
    }

    public void OnRunStart()
    {
        ApproachStart();
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_approachStart, 1f);
        }
    }
}
