/*
 * Asset pairing a sound clip with a text label and a volume, read through getter properties; the
 * volume defaults to 1.
 */
using UnityEngine;

public class SFXData : ScriptableObject {
    public string _sfxLabel;

    public AudioClip _clip;

    public float _volume = 1.0f;

    public string SFXLabel {
        get {
            return _sfxLabel;
        }
    }

    public AudioClip Clip {
        get {
            return _clip;
        }
    }

    public float Volume {
        get {
            return _volume;
        }
    }
}
