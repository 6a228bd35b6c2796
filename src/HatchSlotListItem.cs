/*
 * Shows one egg hatching slot. Setup binds a pending item and picks the egg material, and Update
 * refreshes the remaining time every frame. A finish button shows while time remains and an open
 * button once it runs out, while ItemPressed and ItemClick forward to the two events.
 */
using UnityEngine;

public class HatchSlotListItem : MonoBehaviour {
	
    [SerializeField] private GameObject _eggVisual;
    [SerializeField] private UILabel _timeLabel;
    [SerializeField] private UILabel _hatchButtonLabel;
    [SerializeField] private Material _rareEggMaterial;
    [SerializeField] private Material _eggMaterial;
    [SerializeField] private UIImageButton _finishButtom;
    [SerializeField] private UIImageButton _openButton;
    [SerializeField] private ParticleSystem _particleEffect;

    private PendingItem _pendingItem;

    public System.Action ScrollStartedEvent;
    public System.Action<PendingItem, HatchSlotListItem> TapCardEvent;

    public void Setup(PendingItem pendingItem)
    {
        _pendingItem = pendingItem;
       
        Renderer[] renderers = _eggVisual.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in renderers)
        {
            // The item "rareEgg" gets the rare material on every child renderer, inactive ones
            // included. Any other item gets the plain egg material.
            renderer.material = pendingItem.Item.Equals("rareEgg") ? _rareEggMaterial : _eggMaterial;
        }

        SetRemaningTime(_pendingItem.RemaningTime());
    }

    void Update()
    {
        if(_pendingItem != null)
        {
            SetRemaningTime(_pendingItem.RemaningTime());            
        }
    }

    private void SetRemaningTime(System.TimeSpan timeSpan)
    {
        // Above zero seconds, the label shows "2 days", "1 day" or hh:mm:ss next to the finish
        // button. At or below zero, it shows the ready text with the open button.
        if (timeSpan.TotalSeconds > 0)
        {
            if (timeSpan.Days > 1)
            {
                _timeLabel.text = timeSpan.Days + " " + Localization.Localize("petSlotTimeDays");
            }
            else if (timeSpan.Days > 0)
            {
                _timeLabel.text = timeSpan.Days + " " + Localization.Localize("petSlotTimeDay");
            }
            else
            {
                _timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}",
                timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }

            _finishButtom.gameObject.SetActive(true);            
            _openButton.gameObject.SetActive(false);            
        }
        else
        {
            _timeLabel.text = Localization.Localize("petSlotStatusReady");
            _finishButtom.gameObject.SetActive(false);
            _openButton.gameObject.SetActive(true);
        }
    }

    public void ShowFinishFeedback()
    {
        _particleEffect.Play();
    }

    private void ItemPressed()
    {
        if(ScrollStartedEvent != null)
        {
            ScrollStartedEvent();
        }
    }

    private void ItemClick()
    {
        if (TapCardEvent != null)
        {
            // Passes the bound item and this slot so a listener can tell which card was tapped.
            TapCardEvent(_pendingItem, this);
        }
    }
}
