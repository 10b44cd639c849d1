// Stand-in for the plugin's Android dialogs: a message prints itself; the rate-us popup prints its text and
// waits for its buttons.
using System;
using System.Collections;
using UnityEngine;

public class AndroidMessage
{
    internal static AndroidMessage current;
    string title;

    public static AndroidMessage Create(string title, string message)
    {
        // The plugin shows a native dialog; here the text is only logged.
        Debug.Log("[" + title + "] " + message);
        return current = new AndroidMessage { title = title };
    }

    internal void Close()
    {
        Debug.Log("[" + title + "] geschlossen");
        current = null;
    }
}

public static class AndroidNativeUtility
{
    public static void HideCurrentPopup()
    {
        AndroidMessage.current?.Close();
    }
}

public class AndroidRateUsPopUp : MonoBehaviour
{
    public event Action<AndroidDialogResult> ActionComplete = delegate { };
    string url;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        AndroidRateUsPopUp popup = new GameObject("AndroidRateUsPopUp").AddComponent<AndroidRateUsPopUp>();
        popup.url = url;
        Debug.Log("[" + title + "] " + message + " (Rate / Remind / Decline)");
        return popup;
    }

    /// <summary>
    /// On a device these are native dialog buttons; here host commands call them.
    /// </summary>
    public void Rate()
    {
        Application.OpenURL(url);
        StartCoroutine(Close(AndroidDialogResult.RATED));
    }

    public void Remind()
    {
        StartCoroutine(Close(AndroidDialogResult.REMIND));
    }

    public void Decline()
    {
        StartCoroutine(Close(AndroidDialogResult.DECLINED));
    }

    IEnumerator Close(AndroidDialogResult result)
    {
        yield return null;
        ActionComplete(result);
        Destroy(gameObject);
    }
}
