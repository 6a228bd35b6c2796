using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fetches a text file from the network and reports it through EventFileLoaded: success, the
/// file's text (the error on failure) and the local date and time of the answer.
/// </summary>
public class ServerFileLoader : MonoBehaviour
{
    public Action<bool, string, string> EventFileLoaded;

    public void LoadNetworkFile(string url)
    {
        StartCoroutine(LoadFile(url));
    }

    private IEnumerator LoadFile(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            bool success = string.IsNullOrEmpty(www.error);
            if (!success)
            {
                Debug.LogWarning("Could not load " + url + ": " + www.error);
            }

            // Same format as RunnerController writes dates, so DateTime.Parse reads it back.
            DateTime now = DateTime.Now;
            if (EventFileLoaded != null)
            {
                EventFileLoaded(success, success ? www.text : www.error, now.ToShortDateString() + " " + now.ToLongTimeString());
            }
        }
    }
}
