using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// this class executes a WWW request asynchronously, and returns a string as a result
/// it does not do anything fancy like encode or digest
/// it was made to process multiple web requests simultaneously if necessary
/// </summary>
public class WWWProcessor : MonoBehaviour
{
    public Behavior m_behavior = Behavior.Normal;

    public static WWWProcessor CreateInstance()
    {
        GameObject go = new GameObject("WWWProcessor");
        return go.AddComponent<WWWProcessor>();
    }
    private string UniqifyURL(string url)
    {
        if (url.Contains("?"))
        {
            // Appends a time-based value so each request is unique and bypasses HTTP caching. A
            // "?" is already present, so "&" is used.
            url = url + "&rrgut=" + System.DateTime.Now.GetHashCode();
        }
        else
        {
            url = url + "?rrgut=" + System.DateTime.Now.GetHashCode();
        }
        return url;
    }

    public void GetURL(string url, Hashtable headers, string data, System.Action<bool, string> callback, float timeOut = 0)
    {
        if (m_behavior == Behavior.UniqueURL)
        {
            url = UniqifyURL(url);
        }
        else if (m_behavior == Behavior.CachedResults)
        {
            // POST requests are never served from the cache. The mode reverts to Normal for this
            // instance, so later requests skip caching too.
            m_behavior = Behavior.Normal; // this behavior is automatically handled with the callback code... it's a workaround for some old code i didn't want to rewrite :)
        }
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        byte[] bytes = encoding.GetBytes(data);


        WWW www = new WWW(url, bytes, headers);
        StartCoroutine(Process(www, callback, timeOut));
    }
    public void GetURL(string url, WWWForm form, System.Action<bool, string> callback, float timeOut = 0)
    {
        if (m_behavior == Behavior.UniqueURL)
        {
            url = UniqifyURL(url);
        }
        else if (m_behavior == Behavior.CachedResults)
        {
            m_behavior = Behavior.Normal; // this behavior is automatically handled with the callback code... it's a workaround for some old code i didn't want to rewrite :)
        }

        WWW www = new WWW(url, form);
        StartCoroutine(Process(www, callback, timeOut));
    }
    public void GetURL(string url, System.Action<bool, string> callback, float timeOut = 0)
    {
        if (m_behavior == Behavior.UniqueURL)
        {
            url = UniqifyURL(url);
        }
        else if (m_behavior == Behavior.CachedResults)
        {
            // A non-empty cached result is returned synchronously, with no network request, and
            // the instance is never destroyed in this case.
            string cached = WWWCachedData.CheckForCached(url);
            if (cached != null && cached != string.Empty)
            {
                if (callback != null)
                {
                    callback(true, cached);
                }
                return;
            }
        }

        WWW www = new WWW(url);
        StartCoroutine(Process(www, callback, timeOut));
    }
    /// <summary>
    /// Each instance is destroyed when its request finishes or times out, so one instance serves
    /// one completed request. The callback must not be null.
    /// </summary>
    private IEnumerator Process(WWW www, System.Action<bool, string> callback, float timeOut)
    {
        // Keeps the object alive through scene loads so the callback still fires.
        DontDestroyOnLoad(gameObject);
        float startingTime = Time.realtimeSinceStartup;
        while (!www.isDone)
        {
            // A timeOut of zero or less means the request waits with no time limit.
            if (timeOut > 0)
            {
                float elapsed = Time.realtimeSinceStartup - startingTime;
                if (elapsed > timeOut)
                {
                    // do a fail
                    Debug.LogError("WWWProcessor request timedOut: " + www.url);
                    callback(false, "timed out");
                    Destroy(this.gameObject);
                    yield break;
                }
            }
            yield return 1;
        }

        Debug.Log("WWWProc Finished: " + (Time.realtimeSinceStartup - startingTime) + " for url " + www.url , "system");
        if (string.IsNullOrEmpty(www.error))
        {
            if (m_behavior == Behavior.CachedResults)
            {
                WWWCachedData.CacheData(www.url, www.text);
            }
            callback(true, www.text);
        }
        else
        {
            Debug.LogError("WWWProcessor request failed: " + www.error + " / " + www.text + " / " + www.url);
            callback(false, www.error);
        }
        Destroy(this.gameObject);
    }

    public enum Behavior
    {
        Normal,
        UniqueURL,
        CachedResults,
    }

}
