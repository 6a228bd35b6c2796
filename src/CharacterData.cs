/*
 * A ScriptableObject asset that holds one character's ability value and the Resources names of its
 * game, UI and preview prefabs, which the properties load on demand.
 */
using UnityEngine;

public class CharacterData : ScriptableObject
{
    public enum CharacterAbility { None, DoubleJump, Faster, Slower, Resistent, FasterAndDoubleJump, FasterDoubleCoinsDoubleJump };

    public GameObject CharacterPrefab
    {
        get
        {
            // Each read calls Resources.Load again; the as-cast gives null when nothing loads
            // under that name or the asset is not a GameObject.
            return Resources.Load( _characterPrefabName ) as GameObject;
        }
    }
    public GameObject CharacterUIPrefab
    {
        get
        {
            return Resources.Load( _characterUIPrefabName ) as GameObject;
        }
    }
    public GameObject CharacterPreviewPrefab
    {
        get
        {
            return Resources.Load( _characterPreviewPrefabName ) as GameObject;
        }
    }

    public CharacterAbility Ability
    {
        get
        {
            return _ability;
        }
    }

    [SerializeField] private CharacterAbility _ability;
    [SerializeField, HideInInspector] private string _characterPrefabName;
    [SerializeField, HideInInspector] private string _characterUIPrefabName;
    [SerializeField, HideInInspector] private string _characterPreviewPrefabName;
}
