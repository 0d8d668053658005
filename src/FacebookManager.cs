/*
 * Shares a feed link through the FB SDK, logging in first when needed. A request sets wantPost.
 * Whichever route ends with a logged-in user then posts the link: an immediate post, a successful
 * login, or the login check after initialisation or on resume. Posting clears the flag.
 */
using UnityEngine;

public class FacebookManager : MonoBehaviour 
{

    private bool wantPost = false;

    private static FacebookManager instance;
    /// <summary>
    /// Finds the scene's instance on first use and caches it.
    /// </summary>
    public static FacebookManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FacebookManager>();        
            }
            return FacebookManager.instance;
        }
    }

    public void Awake()
    {
        FB.Init(FacebookInited, OnHideUnity);
    }

    /// <summary>
    /// On resume the login state is checked again, so a post that is still pending goes out once
    /// the user is logged in.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            FacebookInited();
        }
    }

    private void FacebookInited()
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            OnLoggedOut();
        }
    }

    public void FacebookBtnPressed()
    {
        PostMessage();
    }

    public void PostMessage()
    {
        wantPost = true;

        // Before initialisation only the login check runs. wantPost stays set so a later login
        // check can still post.
        if (!FB.IsInitialized)
        {
            FacebookInited();
            return;
        }

        if (!FB.IsLoggedIn)
        {
            LoginToFaceBook();
            return;
        }

        Feedlink();

    }

    private void Feedlink()
    {
        FB.Feed(
            string.Empty,
            "https://social.example/game-page",
            string.Empty,
            string.Empty,
            string.Empty,
            "https://files.example/icon304.png?dl=1",
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            null,
            null);


        wantPost = false;
    }

    public void LoginToFaceBook()
    {
        if (!FB.IsLoggedIn)
        {
            // Requests the user_friends permission; OnLoggedIn posts only if the login succeeded.
            FB.Login("user_friends", delegate(FBResult result)
            {
                if (FB.IsLoggedIn)
                {
                    OnLoggedIn();
                }
            });
        }        
    }


    private void OnLoggedIn()
    {
        if (wantPost)
        {
            Feedlink();            
        }
    }

    private void OnLoggedOut()
    {
        
    }


    private void OnHideUnity(bool isGameShown)
    {
        
    }


}
