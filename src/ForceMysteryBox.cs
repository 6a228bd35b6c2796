/*
 * At Start, shows or hides the linked object following the app's ForceMysteryBoxInGame setting.
 */
using UnityEngine;

public class ForceMysteryBox : MonoBehaviour
{
	[SerializeField]
	private GameObject _object;
	
	private void Start () 
	{
		_object.SetActive(Singleton<RunnerApp>.Instance.ForceMysteryBoxInGame);
	}
}
