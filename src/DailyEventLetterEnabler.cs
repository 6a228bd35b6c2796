/*
 * Decides whether its child objects appear, both at Start and again when the instance is reused
 * from a pool.
 */
using UnityEngine;

public class DailyEventLetterEnabler : MonoBehaviour, IPoolable
{
	// Use this for initialization
	void Start () 
	{
		// Every condition must hold: a collect-word event is running, fewer than 5 letters are
		// collected and the prize is not yet given. The chance roll comes last, so it is only
		// rolled, and its timer only reset, when the rest pass.
		bool showLetter = Singleton<DailyEventsManager>.Instance.CurrentEvent != null
			&& Singleton<DailyEventsManager>.Instance.CurrentEvent.Type == DailyEventsManager.EventType.CollectWord
			&& Singleton<DailyEventsManager>.Instance.CollectedLetters < 5
			&& !Singleton<DailyEventsManager>.Instance.IsLettersPrizeGiven()
			&& Singleton<CurveChanceController>.Instance.RequestChildEnable();

		SetChildrenActive(showLetter);
	}

	void SetChildrenActive(bool active)
	{
		// Iterating a Transform visits only its direct children.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(active);
		}
	}

    #region IPoolable implementation

    public GameObjectPool Pool
    {
        set
        {
        }
    }

    public void PoolReset(GameObject original)
    {
		// A reused instance decides again, as Start does for a new one.
		Start();
    }

    #endregion
}
