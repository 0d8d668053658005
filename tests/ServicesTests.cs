/*
 * Checks sign-in services, sharing, ads, layouts, screenshots and helper scripts, mostly by
 * matching or counting lines in each run's Output. WithWins saves a wins count and then runs the
 * given setup before the game starts, so a test can prepare the Play Games platform or Facebook
 * before the game uses them. Settings and tutorial state come from Play.Returning, so the menu is
 * open when each test begins.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    private static Play WithWins(int wins, Action beforeStart)
    {
        return Play.Returning(() =>
        {
            // The count is saved first, so both the setup and the game's start see it.
            PlayerPrefs.SetInt("winsCount", wins);
            beforeStart();
        });
    }

    [Fact]
    public void SignInKeepsTheHigherWinsCountAndTheButtonShowsTheBoard()
    {
        using (Play play = WithWins(2, () =>
        {
            // Before the start the platform is signed in and already holds 5 on the board.
            PlayGamesPlatform.Instance.Authenticate(success => { });
            PlayGamesPlatform.Instance.ReportScore(5, "YOUR_LEADERBOARD_ID", null);
        }))
        {
            // The game keeps the higher of its saved 2 and the board's 5.
            Assert.Equal(5, PlayerPrefs.GetInt("winsCount"));
            play.host.Tap("Leaderboard");
            Assert.Contains("PlayGamesPlatform: leaderboard YOUR_LEADERBOARD_ID: you 5", play.Output);
        }
        // With 7 saved, above what the board holds, the game reports 7 instead.
        using (Play play = WithWins(7, () => { }))
        {
            Assert.Equal(7, PlayerPrefs.GetInt("winsCount"));
            Assert.Contains("score 7 reported to YOUR_LEADERBOARD_ID", play.Output);
        }
    }

    [Fact]
    public void AFailedSignInLeavesTheCountAndTheButtonSignsInBeforeShowingTheBoard()
    {
        using (Play play = WithWins(3, () => PlayGamesPlatform.Instance.userSignsIn = false))
        {
            Assert.Contains("PlayGamesPlatform: sign-in failed", play.Output);
            Assert.Equal(3, PlayerPrefs.GetInt("winsCount"));
            play.host.Tap("Leaderboard");
            // Tapping the button tries sign-in again, a second failure, and shows no board.
            Assert.Equal(2, play.Count("sign-in failed"));
            Assert.DoesNotContain("leaderboard", play.Output);
            PlayGamesPlatform.Instance.userSignsIn = true;
            play.host.Tap("Leaderboard");
            // Once sign-in is allowed, one tap signs in, prints the login line and only then shows
            // the board.
            Assert.Matches("sign-in succeeded\\s+Login Sucess\\s+PlayGamesPlatform: leaderboard", play.Output);
            // Signing in through the button reports no score.
            Assert.DoesNotContain("reported", play.Output);
        }
    }

    [Fact]
    public void TheGameCenterButtonShowsTheBestPlayersBoard()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("GameCenterButton");
            Assert.Contains("GameCenterPlatform: showing best_players (AllTime)", play.Output);
        }
    }

    [Fact]
    public void TheFacebookButtonLogsInOnceThenPostsTheGamesLink()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("Facebook");
            // Two taps, one login: the second tap posts at once.
            play.host.Tap("Facebook");
            Assert.Equal(1, play.Count("FB.Login user_friends: logged in"));
            Assert.Equal(2, play.Count("FB.Feed link https://social.example/game-page, picture https://files.example/icon304.png?dl=1"));
        }
    }

    [Fact]
    public void APostWantedWhenTheLoginFailedGoesOutOnceLoggedIn()
    {
        using (Play play = Play.Returning())
        {
            FB.userAcceptsLogin = false;
            play.host.Tap("Facebook");
            Assert.Contains("FB.Login user_friends: refused", play.Output);
            FB.userAcceptsLogin = true;
            // A login made outside the button posts nothing yet; the wanted post goes out when the
            // app resumes.
            FB.Login("user_friends");
            Assert.DoesNotContain("FB.Feed", play.Output);
            play.host.Pause(false);
            Assert.Equal(1, play.Count("FB.Feed"));
        }
    }

    [Fact]
    public void TheTwitterButtonOpensTheTwitterPage()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("Twitter");
            Assert.Contains("OpenURL https://twitter.com/quanetor", play.Output);
        }
    }

    [Fact]
    public void ABannerLoadsOnTheMenuOnlyAfterTheOldOneIsDestroyedAndNotInAGameOrOffline()
    {
        using (Play play = Play.Returning())
        {
            // At the start a banner loads, is hidden and destroyed, and only then loads again.
            Assert.Matches("loaded at the Bottom\\s+Banner YOUR_AD_UNIT_ID hidden\\s+Banner YOUR_AD_UNIT_ID destroyed\\s+Banner YOUR_AD_UNIT_ID loaded", play.Output);
            int loaded = play.Count("loaded");
            // Starting a game loads no banner and destroys the one shown.
            play.Local();
            Assert.Equal(loaded, play.Count("loaded"));
            Assert.Contains("destroyed", play.Output.Substring(play.Output.LastIndexOf("loaded")));
            // Offline, going back to the menu loads none and shows the connection as unavailable.
            play.host.Set("net", "off");
            play.host.Tap("Menu");
            play.host.Tap("OK");
            play.host.Wait(3);
            Assert.Equal(loaded, play.Count("loaded"));
            Assert.Equal("Connection unavailable", UIController.Instance.uiPopup.messageLabel.text);
            play.host.Set("net", "on");
            play.Local();
            play.host.Tap("Menu");
            play.host.Tap("OK");
            // Online again, going back loads exactly one more.
            Assert.Equal(loaded + 1, play.Count("loaded"));
        }
    }

    [Fact]
    public void TurningTheDeviceSwitchesBetweenThePortraitAndLandscapeLayouts()
    {
        using (Play play = Play.Returning())
        {
            play.host.Set("orientation", "LandscapeLeft");
            Assert.Contains("layout: landscape (root height 1084, background 1920x1080, logo at 321)", play.Show());
            Assert.False(GameObject.Find("PortraitFrame") != null);
            // In landscape the game field sits at x −400 and the portrait frame is gone.
            Assert.True(GameField.Instance.transform.localPosition == new Vector3(-400, 0, 0));
            // FaceUp is neither portrait nor landscape, so the landscape layout stays.
            play.host.Set("orientation", "FaceUp");
            Assert.Contains("layout: landscape", play.Show());
            play.host.Set("orientation", "Portrait");
            Assert.Contains("layout: portrait (root height 1615, background 1080x1920, logo at 453.5)", play.Show());
            Assert.True(GameObject.Find("PortraitFrame") != null && GameObject.Find("LandscapeFrame") == null);
        }
    }

    [Fact]
    public void SpaceSavesAScreenshotAtScaleTimesTheScreenAndTheButtonWipesTheSettings()
    {
        // The capture is written into the current directory, so the test moves that to a temporary
        // folder and restores it in finally.
        string folder = Directory.CreateTempSubdirectory().FullName, before = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        try
        {
            using (Play play = Play.Returning())
            {
                play.host.Add("ScreenshotsMaker");
                Assert.Contains("gui: [w = 2160, h = 3840]", play.Show());
                play.host.Key(KeyCode.Space);
                string file = Regex.Match(play.Output, @"CaptureScreenshot (\S+)").Groups[1].Value;
                byte[] png = File.ReadAllBytes(System.IO.Path.Combine(folder, file));
                // In a PNG the eight bytes from offset 16 are the IHDR width and height,
                // big-endian: 0, 0, 8, 112 is 2160 and 0, 0, 15, 0 is 3840.
                Assert.Equal(new byte[] { 0, 0, 8, 112, 0, 0, 15, 0 }, png[16..24]);
                play.host.Wait(3);
                // The gui button wipes the saved settings, so the next launch shows the name
                // window again.
                play.host.Gui("w = 2160, h = 3840");
                using (Play again = play.Again())
                {
                    Assert.Contains("name window", again.Show());
                }
            }
        }
        finally
        {
            Environment.CurrentDirectory = before;
        }
    }

    [Fact]
    public void EscapeQuitsWhereQuitOnEscapeOrBackIsAdded()
    {
        using (Play play = Play.Returning())
        {
            play.host.Key(KeyCode.Escape);
            // Without the script, Escape does not quit.
            Assert.False(Engine.quitRequested);
            play.host.Add("QuitOnEscapeOrBack");
            // With the script added, the same key sent through Run gives false.
            Assert.False(play.host.Run("key Escape"));
        }
    }

    [Fact]
    public void AnObjectKeptByTestDontDestroyOnLoadOutlivesASceneLoad()
    {
        using (Play play = Play.Returning())
        {
            play.host.Add("TestDontDestroyOnLoad");
            play.host.Add("ServerTime");
            // After a scene load the object kept by TestDontDestroyOnLoad is still there, while
            // ServerTime, added without it, is gone.
            play.host.Load();
            Assert.NotNull(GameObject.Find("TestDontDestroyOnLoad"));
            Assert.Null(GameObject.Find("ServerTime"));
        }
    }
}
