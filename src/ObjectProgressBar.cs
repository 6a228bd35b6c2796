/*
 * Activates the first progress objects and hides the rest; progress 2 of 5 shows indices 0 and 1.
 */
using UnityEngine;

public class ObjectProgressBar : MonoBehaviour {
	[SerializeField] private GameObject[] _countObjects;
	
	public void SetProgress( int progress ) {
		for( int i = 0; i < _countObjects.Length; i++ ) {
			_countObjects[ i ].SetActive( i < progress );
		}
	}
}
