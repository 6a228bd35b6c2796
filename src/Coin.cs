/*
 * Collectible coin that credits soft currency when touched, plays a pickup sound and hides its
 * visual and collider so a pool can reuse it. While active it periodically turns off overlapping
 * coins below it on its own layer, spins its visual on higher quality settings, and can be pulled
 * toward a target transform over about ten frames. A shared static counter gives each coin a
 * different starting offset, so the overlap checks of many coins fall on different frames.
 */
using UnityEngine;

public class Coin : MonoBehaviour, IInteractable, IPoolable {
    [SerializeField]
    private int _amount = 1;
    [SerializeField]
    private SFXData _collectSound;
    /// <summary>
    /// Length of the pitch cycle for pickup sounds: pitch rises from 1 toward 2 over this many
    /// consecutive coins, then wraps.
    /// </summary>
    [SerializeField]
    private int _collecMaxSequence = 20;
    [SerializeField]
    private bool _usePitchVariation;
    [SerializeField]
    private float _rotationSpeed;
    /// <summary>
    /// Multiplied by the coin's world z in Start to give its first spin angle, so coins in a row
    /// start at different angles.
    /// </summary>
    [SerializeField]
    private float _rotationPhase;
    [SerializeField]
    private Transform _visualTransform;

    private Transform _transform;
    private Vector3 _lastCheckedPosition = Vector3.zero;

    /// <summary>
    /// Shared by all coins and incremented once per coin in Start, so each coin's own counter
    /// begins at a different value.
    /// </summary>
    private static int _checkNearCoinsStartCount = 0;
    private int _checkNearCoinsCount;

    private Transform _targetTransform;
    private Vector3 _startPosition;
    private bool _movetoTarget;
    private float _moveFactor;

    /// <summary>
    /// Set from outside through MarkCollectorInteracted; cleared on collection and on pool reset.
    /// </summary>
    private bool _collectorInteracted;

    void Start() {
        _visualTransform.eulerAngles = new Vector3(0f, _visualTransform.position.z * _rotationPhase, 0f);
        _movetoTarget = false;
        _transform = transform;
        _lastCheckedPosition = Vector3.zero;
        _checkNearCoinsCount = _checkNearCoinsStartCount++;
    }

    private void HideNearCoins(float offset) {
        // Starts 40 units above the coin, shifted by offset along world z, and the cast below runs
        // 80 units down, covering 40 units above and below the coin on this coin's layer only.
        Vector3 rayPoint = transform.position + Vector3.up * 40f + Vector3.forward * offset;

        RaycastHit[] allHit = Physics.RaycastAll(rayPoint, -Vector3.up, 80f, 1 << gameObject.layer);

        if (allHit != null) {
            foreach (RaycastHit hit in allHit) {
                if (hit.collider != collider) {
                    // Of two overlapping coins the higher one survives; coins level with or above
                    // this one are left alone.
                    if (hit.transform.position.y < transform.position.y) {
                        hit.collider.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public bool HasCollectorInteracted() {
        return _collectorInteracted;
    }

    public void MarkCollectorInteracted() {
        _collectorInteracted = true;
    }

    /// <summary>
    /// Ignored while a move is running, so the start point and target of the current move are kept.
    /// </summary>
    public void MoveToTarget(Transform targetTransform) {
        if (!_movetoTarget) {
            _targetTransform = targetTransform;
            _startPosition = transform.position;
            _moveFactor = 0f;
            _movetoTarget = true;
        }
    }

    /// <summary>
    /// The overlap check runs on one in every 30 Updates of this coin and is skipped if the coin
    /// has not moved since its last check; a coin whose counter starts at 1 first checks on its
    /// 30th Update.
    /// </summary>
    void Update() {
        //Hide other coins

        if (_checkNearCoinsCount++ % 30 == 0) {
            if (_transform.position != _lastCheckedPosition) {
                HideNearCoins(0f);
                // Probing at z offsets -1, 0 and 1 also catches coins slightly ahead of or behind
                // this one, not only those directly below.
                HideNearCoins(-1);
                HideNearCoins(1);

                _lastCheckedPosition = _transform.position;
            }
        }

        if (GfxQualitySettings.Quality > GfxQualitySettings.GfxQuality.Medium) {
            _visualTransform.Rotate(0f, _rotationSpeed * GameTime.DeltaTime, 0f);
        }

        if (_movetoTarget) {
            // Progress grows by 0.1 per frame whatever the frame time, so the move takes about ten
            // frames; the target's position is read each frame, so a moving target is followed.
            transform.position = Vector3.Slerp(_startPosition, _targetTransform.position, _moveFactor += 0.1f);

            if (_moveFactor >= 1) {
                _movetoTarget = false;
            }
        }
    }

    public int Amount {
        get {
            if (Singleton<RunnerApp>.Instance == null) {
                return _amount;
            }

            // Doubles the amount when the player profile has DoubleCoins, so 1 becomes 2; with no
            // RunnerApp instance the raw amount is returned.
            return _amount * ((Singleton<RunnerApp>.Instance.PlayerProfile.DoubleCoins) ? 2 : 1);
        }
    }

    public void Interact(MovementController movementController) {
        if (Singleton<RunnerApp>.Instance != null) {
            Singleton<RunnerApp>.Instance.PlayerProfile.SoftCurrency += Amount;
        }

        // This must be read before CollectCoin, which updates the timestamp.
        float diffTime = Time.time - movementController.GetCoinCollectTimeStamp();

        movementController.CollectCoin(this);

        if (_usePitchVariation) {
            // Example with a cycle of 20: the 1st coin of a sequence gives index 0 and pitch 1,
            // the 11th gives 10 and pitch 1.5, the 21st wraps back to 0; a count of 0 gives -1,
            // which falls back to 20 and pitch 2.
            int sequenceIndex = (movementController.GetCoinSequenceCount() - 1) % _collecMaxSequence;
            float sequenceNumber = _collecMaxSequence;

            if (sequenceIndex >= 0) {
                sequenceNumber = sequenceIndex;
            }

            // sequenceNumber is a float, so this division keeps its fraction.
            float pitch = 1f + sequenceNumber / _collecMaxSequence;

            // With pitch variation, a pickup less than 0.03 seconds after the previous one plays
            // no sound, so coins taken in a burst do not stack many copies of it.
            if (diffTime > 0.03f) {
                if (Singleton<SoundManager>.Instance != null) {
                    Singleton<SoundManager>.Instance.PlaySoundEffect(_collectSound, pitch);
                }
            }
        }
        else {
            if (Singleton<SoundManager>.Instance != null) {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_collectSound, 1f);
            }
        }

        // The coin object stays active; only its visual and collider are switched off until
        // PoolReset turns them back on.
        EnableVisual(false);
        _movetoTarget = false;
        _collectorInteracted = false;
    }

#region IPoolable

    public GameObjectPool Pool {
        set {}
    }

    /// <summary>
    /// Prepares the coin for reuse: visual and collider on, collector flag and any pending move
    /// cleared.
    /// </summary>
    public void PoolReset(GameObject original) {
        EnableVisual(true);
        _collectorInteracted = false;
        _movetoTarget = false;
    }

#endregion

    public void EnableVisual(bool enable) {
        _visualTransform.gameObject.SetActive(enable);
        collider.enabled = enable;
    }
}
