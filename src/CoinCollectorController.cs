/*
 * Each frame, every coin on layer 9 within range gets one chance to be pulled toward this object.
 */
using UnityEngine;

public class CoinCollectorController : MonoBehaviour {

	[SerializeField] private float distance = 15f;

	/// <summary>
	/// Starts at 0, so no coin is pulled until SetCollectChance runs.
	/// </summary>
	private float _chance ;

	public void SetCollectChance(float chance){
		_chance= chance;
	}
    // Update is called once per frame
	void Update () {

		Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, distance, 1 << 9);
	    for (var i = 0; i < hitColliders.Length; i++) {
			Coin coin = hitColliders[i].gameObject.GetComponent<Coin>();
			bool success = Random.value < _chance;
			// Each coin is rolled once, when it is first marked; a chance of 0.25 pulls about one
			// coin in four.
			if( !coin.HasCollectorInteracted() ){
				coin.MarkCollectorInteracted();
				if(success){
					coin.MoveToTarget(this.transform);
				}
			}
	    }
	}
}
