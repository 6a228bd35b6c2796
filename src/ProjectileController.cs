/*
 * Pooled projectile that flies along its forward direction, spins its visual, damages the first
 * IVulnerable it hits or plays a wall sound otherwise, and removes itself on any collision or once
 * it is farther than a set range from its origin. Setup must be called after each spawn, because
 * PoolReset does not clear the origin or range.
 */
using UnityEngine;

public class ProjectileController : MonoBehaviour, IPoolable {
    [SerializeField]
    private float _speed = 50f;
    [SerializeField]
    private float _damage = 10f;
    [SerializeField]
    private float _rotationSpeed = 180f;
    [SerializeField]
    private SFXData _hitWallSound;
    [SerializeField]
    private Transform _visualTransform;

    private Vector3 _origin;
    private float _maxDistance;
    private float _initialSpeed;

    private GameObjectPool _pool;

    public float Damage {
        get {
            return _damage;
        }
    }

    /// <summary>
    /// Example: with _speed 50 and initialSpeed 10 the projectile moves at 60 units per second
    /// until it is more than maxDistance from origin.
    /// </summary>
    public void Setup(Vector3 origin, float maxDistance, float initialSpeed) {
        _origin = origin;
        _maxDistance = maxDistance;
        _initialSpeed = initialSpeed;
    }

    private void Update() {
        // Velocity is reassigned every frame, so any change physics makes to it is overwritten on
        // the next Update.
        rigidbody.velocity = transform.forward.normalized * (_speed + _initialSpeed);
        _visualTransform.Rotate(0f, _rotationSpeed * GameTime.DeltaTime, 0f);

        float distance = Vector3.Distance(transform.position, _origin);

        if (distance > _maxDistance) {
            // Out-of-range removal goes through the scene pool manager, while collisions go
            // through ObjectManager below.
            SceneGameObjectPool.Manager.Destroy(gameObject, 0f);
        }
    }

#region IPoolable

    public GameObjectPool Pool {
        set {
            _pool = value;
        }
    }

    public void PoolReset(GameObject original) {
        // Clears leftover velocity from the previous flight before the object is reused.
        rigidbody.velocity = Vector3.zero;
    }

#endregion

    /// <summary>
    /// The pool this object came from, or the default manager when no pool has been assigned.
    /// </summary>
    private IUnityObjectManager ObjectManager {
        get {
            if (_pool != null) {
                return _pool;
            }

            return UnityObjectManager.Default;
        }
    }

#region callback methods

    public void OnCollisionEnter(Collision collision) {
        IVulnerable vulnerable = collision.gameObject.GetComponent(typeof(IVulnerable)) as IVulnerable;

        if (vulnerable != null) {
            // The target receives the projectile itself and can read Damage from it.
            vulnerable.ApplyDamage(this);
        }
        else {
            if (Singleton<SoundManager>.Instance != null) {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_hitWallSound, 1f);
            }
        }

        // Removed on every collision, whether or not anything took damage.
        ObjectManager.Destroy(gameObject, 0f);
    }

#endregion
}
