using UnityEngine;

/// <summary>
/// A power-up kind. The same component placed in a level chunk is its pick-up: touching it hands
/// it to the PowerUpController. PlayerProfile keys stock and upgrades by the object's name.
/// </summary>
public abstract class PowerUp : MonoBehaviour, IInteractable, IPoolable
{
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private string _infoText;

    [SerializeField]
    private GameObject _visual;

    public UISprite Icon
    {
        get { return _icon; }
    }

    public string InfoText
    {
        get { return string.IsNullOrEmpty(_infoText) ? _infoText : Localization.Localize(_infoText); }
    }

    public void Interact(MovementController movementController)
    {
        movementController.OnPowerUpCollected();

        if (MissionsController.Instance != null)
        {
            MissionsController.Instance.OnCollectedPowerUp(this);
        }

        PowerUpController powerUpController = FindObjectOfType(typeof (PowerUpController)) as PowerUpController;
        if (powerUpController != null)
        {
            powerUpController.Use(this);
        }

        // Hidden rather than destroyed, so the pooled chunk can show it again in PoolReset.
        collider.enabled = false;
        _visual.SetActive(false);
    }

    #region IPoolable implementation

    public GameObjectPool Pool
    {
        set { }
    }

    public void PoolReset(GameObject original)
    {
        collider.enabled = true;
        _visual.SetActive(true);
    }

    #endregion
}
