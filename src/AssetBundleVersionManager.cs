/*
 * Fetches a small version file over HTTP and reports its text, or a failure, through two callbacks
 * that a caller installs with SetErrorEvent and SetEndEvent before calling CheckNewVersion. The
 * download runs as a coroutine, so either result arrives on a later frame, and the downloaded
 * bytes are decoded as UTF-8 and passed on unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleVersionManager : MonoBehaviour
{
    public GlobalSettings GlobalSettingsData;

    private event DownloadError error;
    private event DownloadEnd end;

    /// <summary>
    /// Appends the current local time down to the second as a query value, so the URL differs from
    /// one request to the next; the base always comes from VersionURLReleaseAndroid.
    /// </summary>
    public string versioningFileUrl
    {
        get
        {
            string baseUrl = GlobalSettingsData.VersionURLReleaseAndroid;

            return baseUrl + "?now=" + DateTime.Now.ToString("yyyyMMddhhmmss");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    private IEnumerator DownloadVersioningFile()
    {
        using (WWW www = new WWW(versioningFileUrl))
        {
            yield return www;

            if (www.error != null)
            {
                if (error != null)
                {
                    error();
                }
                // The error callback runs first; the throw then stops the coroutine, so end is
                // never raised for a failed download.
                throw new UnityException("WWW download had an error" + www.error);
            }

            string ver = System.Text.Encoding.UTF8.GetString(www.bytes);

            if (end != null)
            {
                end(ver);
            }
        }
    }

    public void CheckNewVersion()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            error();
            return;
        }

        StartCoroutine(DownloadVersioningFile());
    }

    /// <summary>
    /// Assigning rather than adding means each call replaces any earlier handler.
    /// </summary>
    public void SetErrorEvent(DownloadError error)
    {
        this.error = error;
    }

    public void SetEndEvent(DownloadEnd end)
    {
        this.end = end;
    }

    public delegate void DownloadEnd(string dateversion);
    public delegate void DownloadError();
}
