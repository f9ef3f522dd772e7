/*
 * Coroutine that reports network reachability through a callback and opens the connection error
 * panel on failure, unless a static flag has suppressed it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ConnectionManager : Singleton<ConnectionManager>
{
    public static bool ShouldDropErrorPopup = true;

    public IEnumerator CheckInternetConnection(UnityAction<bool> result)
    {
        if (ServerAPI.Instance.isOffline)
        {
            result(false);
            if (ShouldDropErrorPopup)
            {
                DropErrorConnectionPopup();   
            }
            // Suppression lasts for one failed check: the flag is reset to true here, while a
            // successful check leaves it as it was.
            ShouldDropErrorPopup = true;
            yield break;
        }
        else
        {
            WWW www = new WWW("http://google.com");
            yield return www;
            // Any downloaded byte counts as connected, and zero bytes counts as offline.
            if (www.bytesDownloaded != 0)
                result(true);
            else{
                result(false);
                if (ShouldDropErrorPopup)
                {
                    DropErrorConnectionPopup();   
                }
                ShouldDropErrorPopup = true;      
            }
        }
    }

    public void DropErrorConnectionPopup()
    {
        FindObjectOfType<ConnectionController>().OpenPanel();
    }
}
