/*
 * The public event methods only set state: a new offset to ease toward, the height smoothing or a
 * shake. Each LateUpdate then blends the offset, follows the hero in x and y with lag, keeps z
 * exact, adds shake and aims the camera. All of it runs on GameTime.DeltaTime, so a pause freezes
 * it. If Start finds no MovementController, the camera stays put.
 */
using UnityEngine;

/// <summary>
/// Follows the hero: from the home view to the run view when the run starts, lagging in height
/// through jumps, higher and further back in flights, shaking on hits.
/// </summary>
public class CharacterCamera : MonoBehaviour
{
    [SerializeField] private Vector3 _homeOffset = new Vector3(0f, 2.5f, 6f);
    [SerializeField] private Vector3 _runOffset = new Vector3(0f, 4f, -7f);
    [SerializeField] private Vector3 _flyOffset = new Vector3(0f, 5f, -10f);
    [SerializeField] private float _lookHeight = 1.5f;
    [SerializeField] private float _offsetChangeTime = 1f;
    [SerializeField] private float _followSmooth = 8f;
    [SerializeField] private float _jumpFollowSmooth = 2f;
    [SerializeField] private float _hitShake = 0.15f;
    [SerializeField] private float _deathShake = 0.4f;
    [SerializeField] private float _shakeTime = 0.3f;

    private Transform _target;
    private Vector3 _offset;
    private Vector3 _fromOffset;
    private Vector3 _toOffset;
    private float _offsetTime;
    private float _heightSmooth;
    private Vector3 _position;
    private float _shakeTimer;
    private float _shakeIntensity;

    private void Start()
    {
        MovementController hero = FindObjectOfType(typeof(MovementController)) as MovementController;
        _target = hero != null ? hero.transform : null;
        _offset = _fromOffset = _toOffset = _homeOffset;
        // Starts at the full change time, so no transition runs until ChangeOffset.
        _offsetTime = _offsetChangeTime;
        _heightSmooth = _followSmooth;
        if (_target != null)
        {
            _position = _target.position + _offset;
        }
    }

    private void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        float deltaTime = GameTime.DeltaTime;
        _offsetTime += deltaTime;
        // Elapsed over change time, clamped: 0.25 s into a 1 s change gives an offset a quarter of
        // the way there; a change time of 0 snaps.
        _offset = Vector3.Lerp(_fromOffset, _toOffset, _offsetChangeTime > 0f ? Mathf.Clamp01(_offsetTime / _offsetChangeTime) : 1f);

        Vector3 wanted = _target.position + _offset;
        // A jump of the hero (revive, play again) is not eased.
        if ((wanted - _position).sqrMagnitude > 100f)
        {
            _position = wanted;
        }
        // The factor is the share of the gap closed this frame: about 0.13 at 60 fps with 8, about
        // 0.03 with the jump value 2. Lerp clamps it to 1, so a long frame snaps.
        _position.x = Mathf.Lerp(_position.x, wanted.x, deltaTime * _followSmooth);
        _position.y = Mathf.Lerp(_position.y, wanted.y, deltaTime * _heightSmooth);
        _position.z = wanted.z;

        Vector3 shake = Vector3.zero;
        if (_shakeTimer > 0f)
        {
            _shakeTimer -= deltaTime;
            shake = Random.insideUnitSphere * _shakeIntensity;
        }
        transform.position = _position + shake;
        // Removes the offset from the smoothed position and adds the look height, at the hero's
        // own z. Settled at home over a hero at the origin, the camera looks at (0, 1.5, 0).
        transform.LookAt(new Vector3(_position.x - _offset.x, _position.y - _offset.y + _lookHeight, _target.position.z));
    }

    private void ChangeOffset(Vector3 offset)
    {
        // Starts from the current blended offset, so a change mid-transition carries on without a
        // jump.
        _fromOffset = _offset;
        _toOffset = offset;
        _offsetTime = 0f;
    }

    private void Shake(float intensity)
    {
        _shakeIntensity = intensity;
        // A new shake replaces the old one, resetting its strength and time.
        _shakeTimer = _shakeTime;
    }

    public void OnRunStart()
    {
        ChangeOffset(_runOffset);
    }

    public void OnJump(bool special, float extraSpeed)
    {
        _heightSmooth = _jumpFollowSmooth;
    }

    public void OnFalling()
    {
        _heightSmooth = _followSmooth;
    }

    public void OnLand()
    {
        _heightSmooth = _followSmooth;
    }

    public void OnIgnoreSideColision(RunnerEnums.Direction direction, int remaningLifes)
    {
        Shake(_hitShake);
    }

    public void OnBackTolane(RunnerEnums.Direction direction, int remaningLifes)
    {
        Shake(_hitShake);
    }

    public void OnIgnoreFrontColision(int remaningLifes)
    {
        Shake(_hitShake);
    }

    public void OnFrontCollision(int remaningLifes, GameObject gameObject, RunnerEnums.BodyPart bodyPart)
    {
        Shake(_deathShake);
    }

    public void OnLifeChanged(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            Shake(_deathShake);
        }
    }

    public void OnFlyStart()
    {
        _heightSmooth = _followSmooth;
        ChangeOffset(_flyOffset);
    }

    public void OnFlyEnd()
    {
        ChangeOffset(_runOffset);
    }
}
