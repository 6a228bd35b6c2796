/// <summary>
/// The graphics quality level the visuals adapt to, from lowest to highest.
/// </summary>
public static class GfxQualitySettings
{
    public enum GfxQuality
    {
        Low,
        Medium,
        Good,
        Beautiful,
        Fantastic
    }

    private static readonly GfxQuality _quality = GfxQuality.Fantastic;

    public static GfxQuality Quality
    {
        get { return _quality; }
    }
}
