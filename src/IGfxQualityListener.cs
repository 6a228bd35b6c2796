/// <summary>
/// Receives a new graphics quality level to apply.
/// </summary>
public interface IGfxQualityListener
{
    void ChangeGfxQuality(GfxQualitySettings.GfxQuality quality);
}
