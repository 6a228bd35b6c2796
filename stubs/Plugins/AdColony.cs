// Stands in for the AdColony video ad plugin: records requests in AdLog; no video is ever available.
public static class AdColony
{
    public static bool IsV4VCAvailable(string zoneId)
    {
        AdLog.Add("AdColony.IsV4VCAvailable " + zoneId);
        return false;
    }

    public static void ShowV4VC(bool showPopup, string zoneId)
    {
        AdLog.Add("AdColony.ShowV4VC " + zoneId);
    }
}
