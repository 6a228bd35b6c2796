/*
 * Each frame pulls every coin on layer 9 within range toward this object.
 */
using UnityEngine;

public class MagnetController : MonoBehaviour {

	[SerializeField] private float distance = 15f;

	// Update is called once per frame
	void Update () {
			
		Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, distance, 1 << 9);
	    for (var i = 0; i < hitColliders.Length; i++) {
	       // Each collider on layer 9 is expected to carry a Coin.
	       hitColliders[i].gameObject.GetComponent<Coin>().MoveToTarget(this.transform);
	    }
	}
}
