/*
 * Spawns projectiles from the scene pool no more often than a set interval, placing each 3 units
 * in front of an origin transform with the origin's rotation. After each throw it plays a sound
 * and notifies listeners through EventThrowing.
 */
using UnityEngine;

public class ProjectileThrower : MonoBehaviour {
    [SerializeField]
    private ProjectileController _projectileController;
    [SerializeField]
    private Transform _origin;
    [SerializeField]
    private float _throwInterval = 0.2f;
    [SerializeField]
    private float _maxDistance = 30f;
    [SerializeField]
    private SFXData _throwSound;

    private float _lastThrowTime;

    public System.Action EventThrowing;

    public void Throw(float initialSpeed) {
        // _lastThrowTime starts at 0, so calls within the first _throwInterval seconds of play are
        // ignored; after that, with an interval of 0.2, a call 0.15 seconds after the last throw
        // is dropped.
        float diffTime = Time.time - _lastThrowTime;

        if (diffTime > _throwInterval) {
            _lastThrowTime = Time.time;
            
            GameObject go = SceneGameObjectPool.Manager.Instantiate(_projectileController.gameObject, (_origin.position + (_origin.forward * 3f)), _origin.rotation);
            
            ProjectileController projectile = go.GetComponent<ProjectileController>();
            // Range is measured from the origin, not from the spawn point 3 units ahead, so a
            // projectile flies about _maxDistance - 3 units before removal.
            projectile.Setup(_origin.position, _maxDistance, initialSpeed);

            if (Singleton<SoundManager>.Instance != null) {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_throwSound, 1f);
            }

            if (EventThrowing != null) {
                EventThrowing();
            }
        }
    }
}
