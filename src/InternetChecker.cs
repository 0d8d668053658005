/*
 * Checks device reachability and routes the result. With a network it runs the given callback or,
 * if none is given, PhotonManager.InternetAvailable; without one it calls
 * PhotonManager.HasntConection.
 */
using System;
using UnityEngine;

public class InternetChecker : MonoBehaviour
{
   System.Action InternetAvailableCallback;

    static InternetChecker instance;

    public static InternetChecker Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InternetChecker>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Unity's reachability flag only shows that a network interface is available, not that a
    /// server answers. The callback field is replaced on every call.
    /// </summary>
    public void CheckInternet(System.Action internetAvailableCallback = null)
    {
        InternetAvailableCallback = internetAvailableCallback;
        bool isConnected = (Application.internetReachability != NetworkReachability.NotReachable);
        if (isConnected)
        {
            if (InternetAvailableCallback == null)
            {
                PhotonManager.Instance.InternetAvailable();
            }
            else
            {
                InternetAvailableCallback();
            }
        }
        else
        {
            PhotonManager.Instance.HasntConection();
        }
    }

}
