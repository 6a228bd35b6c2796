/*
 * Asset that holds one music clip, a text label for it and a playback volume, read through getter
 * properties.
 */
using UnityEngine;

public class BGMData : ScriptableObject {
    public string _backgroundMusicLabel;

    public AudioClip _backgroundMusic;

    /// <summary>
    /// Volume given to newly created assets; the public field can still be set from code.
    /// </summary>
    public float _volume = 0.5f;

    public string BackgroundMusicLabel {
        get {
            return _backgroundMusicLabel;
        }
    }

    public AudioClip BackgroundMusic {
        get {
            return _backgroundMusic;
        }
    }

    public float Volume {
        get {
            return _volume;
        }
    }
}
