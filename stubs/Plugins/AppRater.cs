// Stands in for the app rating plugin: no rating dialogs are shown here, and no other app is installed.
using System;

public static class AppRater
{
    public static event Action<string> EventAppLikeOptionSelected;
    public static event Action<string> EventAppReviewOptionSelected;

    public static void IsAppInstalled(string urlScheme, Action<bool> callback)
    {
        callback(false);
    }
}
