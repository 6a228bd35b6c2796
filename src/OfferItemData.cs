/*
 * Asset describing a store offer: a description, the store item it sells and the name of an image
 * in Resources.
 */
using UnityEngine;

public class OfferItemData : ScriptableObject {
    [SerializeField]
    private string _description;
    [SerializeField]
    private StoreItemData _storeItem;
    [SerializeField]
    private string _imageName;

    public string Description {
        get {
            return _description;
        }
    }

    public StoreItemData StoreItem {
        get {
            return _storeItem;
        }
    }

    /// <summary>
    /// Loaded from Resources on every read; null when no Texture2D exists under that name.
    /// </summary>
    public Texture2D Image {
        get {
            return Resources.Load(_imageName) as Texture2D;
        }
    }
}
