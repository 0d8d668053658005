/*
 * Tests online play against a scripted server: host.Remote and PhotonServer act for the other
 * player (join, leave, drop, rpc, a listed room), while the test taps and waits in frames of 1/60
 * s. Popup reads the popup line of the screen, SearchUntil waits out the search and returns the
 * messages shown on the way, and Joined brings an opponent into the room and gives the local
 * player a colour. Each test starts as a returning player, so the menu is open at once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    private static string Popup(Play play)
    {
        // Null when no popup is shown.
        return play.Show().Split('\n').FirstOrDefault(line => line.StartsWith("popup:"));
    }

    /// <summary>Play online, then frames until the popup reads the message; the messages seen on the way.</summary>
    private static string SearchUntil(Play play, string message)
    {
        string seen = "";
        // At most 2000 frames of 1/60 s, about 33 seconds; the loop ends as soon as the popup
        // carries the message, so that message is never added to the result.
        for (int frame = 0; frame < 2000 && (Popup(play) == null || !Popup(play).Contains(message)); frame++)
        {
            string now = UIController.Instance.uiPopup.gameObject.activeSelf ? UIController.Instance.uiPopup.messageLabel.text : "";
            // Each new text is added after a bar, and one that matches the end of the string is
            // skipped; an empty text (popup hidden) always matches, so it adds nothing. A typical
            // result is "|Connecting to the server|Creating a room".
            seen += seen.EndsWith(now) ? "" : "|" + now;
            play.host.Wait(1 / 60f);
        }
        return seen;
    }

    /// <summary>
    /// Taps the button that searches, is joined by Ann, who sends SetPlayer: the local player gets that colour.
    /// The search's messages are returned.
    /// </summary>
    private static string Joined(Play play, string localColour, string searchButton = "PlayOnline")
    {
        play.host.Tap(searchButton);
        string seen = SearchUntil(play, "Waiting for the opponent");
        // The opponent joins only once the room is waiting, then sets the local colour over rpc;
        // 0.2 s lets the game take in both.
        play.host.Remote("join", new[] { "Ann" });
        play.host.Remote("rpc", new[] { "SetPlayer", localColour });
        play.host.Wait(0.2f);
        return seen;
    }

    private static void Remote(Play play, string method, params string[] args)
    {
        // Sends the method name ahead of its arguments as one rpc.
        play.host.Remote("rpc", new[] { method }.Concat(args).ToArray());
    }

    [Fact]
    public void ASearchWithNobodyCreatesARoomWaitsTwentySecondsWithTheAnimationThenGivesUp()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("PlayOnline");
            // The search shows two messages before the waiting one that ends the loop.
            Assert.Equal("|Connecting to the server|Creating a room", SearchUntil(play, "Waiting for the opponent"));
            UISprite frame = UIController.Instance.uiPopup.loadingAnimation.GetComponent<UISprite>();
            string shown = "";
            // 72 frames of 1/60 s are 1.2 s of the loading animation, during which its frames wrap
            // from loading7 to loading0.
            for (int step = 0; step < 72; step++)
            {
                play.host.Wait(1 / 60f);
                shown += shown.EndsWith(frame.spriteName) ? "" : " " + frame.spriteName;
            }
            Assert.True(frame.enabled);
            Assert.Contains("loading6 loading7 loading0 loading1", shown);
            // Eighteen more seconds still find it waiting; one more gives up and stops the
            // animation.
            play.host.Wait(18);
            Assert.Contains("Waiting for the opponent", Popup(play));
            play.host.Wait(1);
            Assert.Equal("popup: Opponent not found [Close]", Popup(play));
            Assert.False(frame.enabled);
        }
    }

    [Fact]
    public void AnOnlineGameSendsAndTakesMovesBothWaysAndCountsAWin()
    {
        using (Play play = Play.Returning())
        {
            play.host.Type("NameField", "Bo");
            Joined(play, "Blue");
            Assert.Contains("players: yellow Ann, blue Bo", play.Show());
            Assert.Contains("turn: Yellow", play.Show());
            // The opponent puts on 1, 9 and 7, and the local player answers on 5, 3 and 8.
            foreach (int point in new[] { 1, 9, 7 })
            {
                Remote(play, "OnStonePlaced", "Point" + point);
                play.host.Tap("Point" + (point == 1 ? 5 : point == 9 ? 3 : 8));
            }
            Assert.Contains("RPC OnStonePlaced(Point8) to the other player", play.Output);
            // The board reads turned half a turn, a point p showing at 10 − p: yellow 1, 9, 7
            // shows at 9, 1, 3 and blue 5, 3, 8 at 5, 7, 2.
            Assert.Equal("Y B Y|. B .|B . Y", play.Board());
            // The opponent's stone on point 1 slides to 4, shown moving from 9 to 6.
            Remote(play, "OnStoneReleased", "YellowStone1", "Path1_4");
            play.host.Wait(0.5f);
            Assert.Equal("Y B Y|. B Y|B . .", play.Board());
            // The stone shown on 7 is the one on point 3; dropping it on the shown 2 sends
            // Path3_2, and blue then holds 2, 5 and 8, the middle column.
            play.host.Drag("BlueStone2", "Point2");
            Assert.Contains("RPC OnStoneReleased(BlueStone2, Path3_2) to the other player", play.Output);
            Assert.Equal("popup: You win! [PopupRestart] [PopupMenu] [FindGame]", Popup(play));
            // An online win adds one to winsCount and reports the new count to the board.
            Assert.Equal(1, PlayerPrefs.GetInt("winsCount"));
            Assert.Contains("score 1 reported to YOUR_LEADERBOARD_ID", play.Output);
        }
    }

    [Fact]
    public void JoiningAListedRoomDrawsTheColoursAndTurnsTheBoardWhenTheOtherSideIsYellow()
    {
        // A fixed seed makes the colour draw the same each run.
        Random.InitState(3);
        using (Play play = Play.Returning())
        {
            // A room already listed is joined instead of a new one being created.
            play.host.Remote("room", new[] { "Bob" });
            play.host.Tap("PlayOnline");
            // The message never comes, so the search runs the full 2000 frames.
            SearchUntil(play, "no such message");
            Assert.Contains("players: yellow Bob", play.Show());
            Assert.Contains("RPC SetPlayer(Yellow) to the other player", play.Output);
            Remote(play, "OnStonePlaced", "Point1");
            // The opponent is yellow and the board is turned, so its stone on point 1 shows bottom
            // right.
            Assert.Equal(". . .|. . .|. . Y", play.Board());
        }
    }

    [Fact]
    public void TheOpponentLeavingTheConnectionDroppingOrPausingEndTheGameAndRestartSearchesAgain()
    {
        using (Play play = Play.Returning())
        {
            play.host.Type("NameField", "Bo");
            play.host.Tap("PlayOnline");
            SearchUntil(play, "Waiting for the opponent");
            play.host.Remote("drop", new string[0]);
            // Twenty seconds with nobody joining end the search; Close and three seconds bring the
            // menu back.
            play.host.Wait(20);
            play.host.Tap("Close");
            play.host.Wait(3);
            // The server took the lost player out of its room, and the empty room went.
            Assert.Equal("|Connecting to the server|Creating a room", Joined(play, "Blue"));
            // The opponent leaving mid-game ends it with a popup.
            play.host.Remote("leave", new string[0]);
            play.host.Wait(0.1f);
            Assert.Equal("popup: Opponent disconnected! [PopupRestart] [PopupMenu]", Popup(play));
            // Restart from that popup searches again, and this time the local player gets yellow.
            Joined(play, "Yellow", "PopupRestart");
            Assert.Contains("players: yellow Bo, blue Ann", play.Show());
            play.host.Remote("drop", new string[0]);
            Assert.Equal("popup: Connection lost [PopupRestart] [PopupMenu]", Popup(play));
            // Ann's room stays for her, and the new search joins it and draws the colours.
            play.host.Tap("PopupRestart");
            play.host.Wait(0.5f);
            Assert.Contains("RPC SetPlayer(", play.Output);
            Assert.Null(Popup(play));
            // Pausing the app counts as losing the connection.
            play.host.Pause(true);
            Assert.Equal("popup: Connection lost [PopupRestart] [PopupMenu]", Popup(play));
        }
    }

    [Fact]
    public void TheMenuButtonLeavesTheGameAndDisconnects()
    {
        using (Play play = Play.Returning())
        {
            Joined(play, "Blue");
            play.host.Tap("Menu");
            play.host.Tap("OK");
            play.host.Wait(3);
            Assert.Contains("menu: [Logo] [PlayLocal] [PlayOnline]", play.Show());
            // Leaving an online game through the menu disconnects from the server.
            Assert.Equal(PeerState.Disconnected, PhotonNetwork.connectionStateDetailed);
        }
    }

    [Fact]
    public void WithoutTheNetworkPlayOnlineSaysTheConnectionIsUnavailable()
    {
        using (Play play = Play.Returning())
        {
            play.host.Set("net", "off");
            play.host.Tap("PlayOnline");
            play.host.Wait(2);
            Assert.Equal("popup: Connection unavailable [Close]", Popup(play));
            // PeerCreated: no connection was started at all.
            Assert.Equal(PeerState.PeerCreated, PhotonNetwork.connectionStateDetailed);
        }
    }

    [Fact]
    public void AFailedJoinIsTriedAgainFiveTimesThenStays()
    {
        using (Play play = Play.Returning())
        {
            // A room for one player, which refuses the join.
            PhotonServer.AddRoom("Solo", 1);
            play.host.Tap("PlayOnline");
            play.host.Wait(5);
            // The first try and five retries make six refusals; then the search stops with a popup
            // and the animation off.
            Assert.Equal(6, play.Count("join Solo refused"));
            Assert.Equal("popup: Failed connection to the room [Close]", Popup(play));
            Assert.False(UIController.Instance.uiPopup.loadingAnimation.play);
        }
    }

    [Fact]
    public void AnOpponentGoneBeforeTheStartMakesTheSearchStartAgain()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("PlayOnline");
            SearchUntil(play, "Waiting for the opponent");
            PhotonServer.RemoteJoin("Ann");
            PhotonServer.RemoteRpc("SetPlayer", "Blue");
            // The opponent joins, sets blue and leaves before the game begins.
            PhotonServer.RemoteLeave();
            play.host.Wait(1 / 60f);
            // The search starts over from connecting, and the screen stays on the menu.
            Assert.Equal("|Connecting to the server|Creating a room", SearchUntil(play, "Waiting for the opponent"));
            Assert.Contains("screen: menu", play.Show());
        }
    }

    [Fact]
    public void AMoveOfAStoneOfTheWrongColourIsIgnoredAndAFinishedGameKeepsItsPopup()
    {
        using (Play play = Play.Returning())
        {
            Joined(play, "Blue");
            // The local player is blue: the opponent puts 1 and 2, the local player 5 and 6.
            foreach (int point in new[] { 1, 2 })
            {
                Remote(play, "OnStonePlaced", "Point" + point);
                play.host.Tap("Point" + (point + 4));
            }
            // The opponent moves a blue stone, which is not theirs: the move is ignored and yellow
            // keeps the turn.
            Remote(play, "OnStoneReleased", "BlueStone1", "Path5_9");
            play.host.Wait(0.5f);
            Assert.Contains("turn: Yellow", play.Show());
            // Yellow on 1, 2 and 3 fills the top row.
            Remote(play, "OnStonePlaced", "Point3");
            Assert.Equal("popup: You lose! [PopupRestart] [PopupMenu] [FindGame]", Popup(play));
            // Leaving after the game ended keeps the result popup rather than the disconnection
            // one.
            play.host.Remote("leave", new string[0]);
            play.host.Wait(0.1f);
            Assert.Equal("popup: You lose! [PopupRestart] [PopupMenu] [FindGame]", Popup(play));
            play.host.Tap("FindGame");
            Assert.Equal("|Connecting to the server|Creating a room", SearchUntil(play, "Waiting for the opponent"));
        }
    }

    [Fact]
    public void ServerTimeShowsTheOffsetAndFetchesItAgain()
    {
        using (Play play = Play.Returning())
        {
            play.host.Tap("PlayOnline");
            SearchUntil(play, "Waiting for the opponent");
            // Adds the ServerTime script; its gui shows the offset and a fetch button.
            play.host.Add("ServerTime");
            Assert.Matches(@"gui: Time Offset: -?\d+ \[fetch\]", play.Show());
            int asked = play.Count("Photon server: time");
            play.host.Gui("fetch");
            // Each fetch asks the server for the time once more.
            Assert.Equal(asked + 1, play.Count("Photon server: time"));
        }
    }

    [Fact]
    public void SupportLoggerMakesOneLoggerThatLogsTheConnection()
    {
        using (Play play = Play.Returning())
        {
            // Added twice and again after a scene load, the logger still exists once.
            play.host.Add("SupportLogger");
            play.host.Add("SupportLogger");
            play.host.Load();
            play.host.Add("SupportLogger");
            Assert.Single(Object.FindObjectsOfType<SupportLogging>());
            play.host.Tap("PlayOnline");
            SearchUntil(play, "Waiting for the opponent");
            Assert.Contains("SupportLogger OnJoinedRoom()", play.Output);
        }
    }

    [Fact]
    public void ATeamIsStoredAsThePlayersTeamPropertyAndReadBack()
    {
        using (Play play = Play.Returning())
        {
            // Without a team property GetTeam gives none.
            Assert.Equal(PunTeams.Team.none, PhotonNetwork.player.GetTeam());
            PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
            Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
            // The team is kept as its byte value under the "team" custom property.
            Assert.Equal((byte)PunTeams.Team.blue, PhotonNetwork.player.customProperties["team"]);
        }
    }
}
