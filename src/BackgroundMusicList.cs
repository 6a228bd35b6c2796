using UnityEngine;

/// <summary>
/// Asset listing the music tracks SoundManager can play by label.
/// </summary>
public class BackgroundMusicList : ScriptableObject {
    public BGMData[] _backgroundMusics;

    public BGMData[] BackgroundMusics {
        get {
            return _backgroundMusics;
        }
    }
}
