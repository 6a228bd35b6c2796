/*
 * Two modes for presenting a native dialog: a web view, or fast app-switch sharing.
 */
namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE, FAST_APP_SWITCH_SHARE_DIALOG
    };

}
