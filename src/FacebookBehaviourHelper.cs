/*
 * Runs queued URL downloads as coroutines with at most MaxConnections in flight, passing each
 * finished request to its callback. Download only enqueues; Update starts tasks while slots are
 * free, DoDownload releases its slot, and Instance lazily finds or creates one persistent host
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookBehaviourHelper : MonoBehaviour
{
    private static readonly int MaxConnections = 10;

    private int _numConnections;

    private static FacebookBehaviourHelper _instance = null;

    private Queue<DownloadTask> _downloads = new Queue<DownloadTask>();

    struct DownloadTask
    {
        public string Url;
        public System.Action<WWW> Result;
    }

    public void Download(string url, System.Action<WWW> result)
    {
        var downloadTask = new DownloadTask();
        downloadTask.Url = url;
        downloadTask.Result = result;

        _downloads.Enqueue(downloadTask);
    }

    void Update()
    {
        while (_downloads.Count > 0 && _numConnections < MaxConnections)
        {
            _numConnections++;
            StartCoroutine(DoDownload(_downloads.Dequeue()));
        }
    }

    IEnumerator DoDownload(DownloadTask task)
    {
        // The callback runs inside the using block, so the request is disposed once the callback
        // returns and must be read before then.
        using (WWW www = new WWW(task.Url))
        {
            yield return www;
            task.Result(www);
        }

        _numConnections--;
    }

    public static FacebookBehaviourHelper Instance
    {
        get
        {
            // Unity's object test is false for destroyed objects, so those are looked up again or
            // recreated.
            if (_instance) return _instance;

            _instance = FindObjectOfType(typeof (FacebookBehaviourHelper)) as FacebookBehaviourHelper;
            if (_instance) return _instance;

            GameObject instance = new GameObject("FacebookBehaviourHelper");
            instance.hideFlags = HideFlags.HideAndDontSave & ~HideFlags.HideInInspector;

            _instance = instance.AddComponent<FacebookBehaviourHelper>();

            DontDestroyOnLoad(_instance.gameObject);

            return _instance;
        }
    }
}
