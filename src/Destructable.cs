/*
 * A poolable breakable obstacle. Damage plays a sound and calls Destruct, which reports to
 * missions, hides the renderers and collider and plays the child particle systems. PoolReset shows
 * the renderers and collider again.
 */
using UnityEngine;

public class Destructable : MonoBehaviour, IVulnerable, IPoolable
{
	
	[SerializeField]
	private SFXData _destroySound;

	[SerializeField]
	private Renderer[] _renderersToDisable;

	[SerializeField]
	private Kind _kind;

	#region IVulnerable implementation

	public Kind DestructableKind 
	{
		get { return _kind; }
	}
	
	public void ApplyDamage (ProjectileController projectile)
	{
		// The sound and mission managers are checked for null so the object still works when they
		// are absent.
		if (Singleton<SoundManager>.Instance != null) {
			Singleton<SoundManager>.Instance.PlaySoundEffect(_destroySound, 1.0f);
		}
		
		Destruct();
	}
	
	#endregion
	
	public enum Kind
	{
		Any,
		Barrel,
		Vase,

	}
	
	public void Destruct()
	{
		if (Singleton<MissionsController>.Instance != null) {
			Singleton<MissionsController>.Instance.OnObstacleDestroyed(this);
		}

		if (_renderersToDisable != null) {
			foreach(var renderer in _renderersToDisable) {
				renderer.enabled = false;
			}
		}
		
		// The object's own renderer is hidden along with the listed ones.
		if (renderer != null) {
			renderer.enabled = false;
		}
		
		collider.enabled = false;
		
		// Particles are searched in the whole child hierarchy, including this object.
		var particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(var particle in particles) {
			particle.Play();
		}
	}

	#region IPoolable implementation

	public GameObjectPool Pool { 
		set { 
		} 
	}

	public void PoolReset(GameObject original)
	{
		if (_renderersToDisable != null) {
			foreach(var renderer in _renderersToDisable) {
				renderer.enabled = true;
			}
		}
		
		if (renderer != null) {
			renderer.enabled = true;
		}
		
		// Particles are left as they are; only renderers and the collider are restored.
		collider.enabled = true;
	}

	#endregion
}
