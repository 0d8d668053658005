// Stand-in for the Facebook SDK for Unity (FB): no Facebook service is reached. It prints what it
// was asked to do and keeps the init and login state its callers read.
using System.Collections.Generic;
using UnityEngine;

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isGameShown);

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
}

public static class FB
{
    /// <summary>Whether the user accepts the login dialog; a test may refuse it.</summary>
    public static bool userAcceptsLogin = true;

    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn { get; private set; }

    /// <summary>A fresh install: not initialised, not logged in.</summary>
    public static void Reset()
    {
        IsInitialized = false;
        IsLoggedIn = false;
        userAcceptsLogin = true;
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
    {
        IsInitialized = true;
        Debug.Log("FB.Init");
        onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback = null)
    {
        IsLoggedIn = userAcceptsLogin;
        Debug.Log("FB.Login " + scope + ": " + (IsLoggedIn ? "logged in" : "refused"));
        if (callback != null)
        {
            callback(new FBResult());
        }
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
        string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
        FacebookDelegate callback = null)
    {
        Debug.Log("FB.Feed link " + link + ", picture " + picture);
    }
}
