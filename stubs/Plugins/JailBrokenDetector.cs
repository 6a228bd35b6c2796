// Stands in for the native jailbreak check: this device is not jailbroken.
public static class JailBrokenDetector
{
    public static int DetectJailBroken()
    {
        return 0;
    }
}
