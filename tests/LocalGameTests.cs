/*
 * Drives the game offline through Play and checks what a player sees. Each test starts a run,
 * taps, drags, types or waits through its host, then reads the screen text from Show, the board as
 * three rows from Board and printed lines from Output. A Play built directly is a first launch on
 * a fresh settings file, Returning is a player who has given a name and done the tutorial, and
 * Again relaunches on the same settings. Points are numbered 1 to 9 row by row, and Local puts
 * stones alternately, yellow first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LocalGameTests
{
    [Fact]
    public void StartShowsTheMenuWithMusicAndBannerAndAsksTheNameOnFirstLaunchOnly()
    {
        using (Play play = new Play())
        {
            // A fresh settings file means a first launch, so the name window stands over the menu.
            Assert.Contains("name window:  [NameClose]", play.Show());
            AudioSource music = GameObject.Find("Main").GetComponent<AudioSource>();
            Assert.True(music.isPlaying && music.loop);
            Assert.Contains("Banner YOUR_AD_UNIT_ID loaded", play.Output);
            play.host.Tap("NameClose");
            play.host.Wait(3);
            Assert.Contains("menu: [Logo] [PlayLocal] [PlayOnline]", play.Show());
            // Again ends this run and starts another on the same settings file; closing the name
            // window was saved there, so the window stays hidden.
            using (Play again = play.Again())
            {
                Assert.DoesNotContain("name window", again.Show());
                Assert.Contains("menu: [Logo] [PlayLocal] [PlayOnline]", again.Show());
            }
        }
    }

    [Fact]
    public void TheNameTypedInTheWindowStandsInTheMenu()
    {
        using (Play play = new Play())
        {
            play.host.Type("NameInput", "Ann Lee");
            play.host.Tap("NameClose");
            play.host.Wait(3);
            Assert.DoesNotContain("name window", play.Show());
            // The typed name is shown at the end of the menu line.
            Assert.Contains("[PlayOnline] [Mute] [Facebook] [Twitter] [Leaderboard] [GameCenterButton], name: Ann Lee", play.Show());
        }
    }

    [Fact]
    public void PlayLocalOpensAnEmptyBoardWithYellowToMoveAndTheTimerRunning()
    {
        using (Play play = Play.Returning())
        {
            play.Local();
            Assert.Contains("screen: game", play.Show());
            Assert.Equal(". . .|. . .|. . .", play.Board());
            Assert.Contains(", turn: Yellow, PutStonesToThePoints", play.Show());
            string before = UIController.Instance.gameScreen.timer.label.text;
            play.host.Wait(2);
            // The label reads m:ss; just after the three-second start it is in the fifties, and
            // two more seconds must change it.
            Assert.Matches("^0:5[0-9]$", before);
            Assert.NotEqual(before, UIController.Instance.gameScreen.timer.label.text);
        }
    }

    [Fact]
    public void StonesAlternateAndTheSixthStartsTheSliding()
    {
        using (Play play = Play.Returning())
        {
            play.Local(1);
            Assert.Contains("turn: Blue, PutStonesToThePoints", play.Show());
            // After yellow's 1 come blue 5, yellow 2, blue 3 and yellow 6: five stones, so blue
            // still puts.
            play.Put(5, 2, 3, 6);
            Assert.Contains("turn: Blue, PutStonesToThePoints", play.Show());
            play.Put(4);
            // Yellow holds 1, 2 and 6, blue 3, 4 and 5; the sixth stone ends the putting, and
            // yellow moves first.
            Assert.Equal("Y Y B|B B Y|. . .", play.Board());
            Assert.Contains("turn: Yellow, MoveStones", play.Show());
        }
    }

    [Fact]
    public void ASlideReleasedShortGoesBackAndOneReleasedAtTheEndMoves()
    {
        using (Play play = Play.Returning())
        {
            play.Local(1, 5, 2, 3, 6, 4);
            // The same six stones as above: yellow's third stone is the one on point 6.
            Transform stone = GameObject.Find("YellowStone3").transform;
            Vector3 home = stone.position;
            // Released on the path from 6 to 9, short of the point, the stone goes back and yellow
            // keeps the turn.
            play.host.Drag("YellowStone3", "Path6_9");
            Assert.True(stone.position == home);
            Assert.Contains("turn: Yellow, MoveStones", play.Show());
            // Dropped on point 9 it moves there, and the turn passes to blue.
            play.host.Drag("YellowStone3", "Point9");
            Assert.Equal("Y Y B|B B .|. . Y", play.Board());
            Assert.True(stone.position == GameObject.Find("Point9").transform.position);
            Assert.Contains("turn: Blue, MoveStones", play.Show());
        }
    }

    [Fact]
    public void ThreeOnALineWinsWithAnAnalyticsEvent()
    {
        using (Play play = Play.Returning())
        {
            // Yellow 1, 2 and 3 against blue 4 and 5: the fifth stone completes the top row.
            play.Local(1, 4, 2, 5, 3);
            Assert.Contains("popup: Yellow wins! [PopupRestart] [PopupMenu]", play.Show());
            Assert.Contains("GA design event YellowWin", play.Output);
        }
    }

    /// <summary>The win test on a column put, a diagonal slid into, and stones slid off a line.</summary>
    [Theory]
    [InlineData(new[] { 2, 1, 5, 4, 9, 7 }, null, "Blue wins!")]
    [InlineData(new[] { 1, 2, 9, 3, 4, 6 }, "Point5", "Yellow wins!")]
    [InlineData(new[] { 1, 2, 6, 3, 7, 5 }, "Point8", null)]
    public void OnlyAColumnRowOrDiagonalWins(int[] points, string slideTo, string message)
    {
        using (Play play = Play.Returning())
        {
            // First case: blue 1, 4, 7 is the left column, and yellow 2, 5, 9 is no line. Second:
            // yellow 1, 9, 4, and sliding the stone on 4 to 5 makes the diagonal 1, 5, 9. Third:
            // yellow 1, 6, 7 and blue 2, 3, 5; sliding 7 to 8 gives yellow 1, 6, 8, still no line.
            play.Local(points);
            if (slideTo != null)
            {
                Assert.DoesNotContain("popup:", play.Show());
                play.host.Drag("YellowStone3", slideTo);
                // A win leaves nobody to move; otherwise it is blue's turn after yellow's slide.
                Assert.Contains("turn: " + (message == null ? "Blue" : "None"), play.Show());
            }
            Assert.Contains(message == null ? "screen: game" : "popup: " + message, play.Show());
            // The popup is there exactly when a win is expected.
            Assert.Equal(message != null, play.Show().Contains("popup:"));
        }
    }

    [Fact]
    public void TheTimerCountsEachTurnShowsItsSlideAtTenAndEndsTheGameAtZero()
    {
        // Only slides 0 to 5 are saved as done, so slide 6, the ten-second warning, is still to
        // come.
        using (Play play = Play.Returning(null, 6))
        {
            play.Local();
            // After the three-second start, 49 more seconds bring the label to 0:10.
            play.host.Wait(49);
            Assert.Equal("0:10", UIController.Instance.gameScreen.timer.label.text);
            Assert.Contains("tutorial: Only 10 seconds left to make your turn [Skip]", play.Show());
            play.host.Tap("Timer");
            Assert.DoesNotContain("tutorial:", play.Show());
            // Eleven more seconds run the clock out, and the player to move loses.
            play.host.Wait(11);
            Assert.Contains("popup: Time is up. You lose [PopupRestart] [PopupMenu]", play.Show());
        }
    }

    [Fact]
    public void RestartAsksThenStartsANewGame()
    {
        using (Play play = Play.Returning())
        {
            play.Local(1, 2);
            play.host.Tap("Restart");
            Assert.Contains("popup: Do you want to start the new game? [OK] [Cancel] [Close]", play.Show());
            play.host.Tap("OK");
            Assert.DoesNotContain("popup:", play.Show());
            Assert.Equal(". . .|. . .|. . .", play.Board());
            Assert.Contains("turn: Yellow", play.Show());
        }
    }

    [Fact]
    public void TheMenuButtonAndTheAndroidBackKeyAskThenGoBackToTheMenu()
    {
        using (Play play = Play.Returning())
        {
            play.Local(1);
            play.host.Tap("Menu");
            play.host.Tap("OK");
            play.host.Wait(3);
            Assert.Contains("menu: [Logo] [PlayLocal]", play.Show());
            // On Android the back key arrives as Escape; in a game it asks to leave, and OK
            // returns to the menu.
            play.host.Set("platform", "Android");
            play.Local();
            play.host.Key(KeyCode.Escape);
            Assert.Contains("popup: Do you want to exit the game? [OK] [Cancel] [Close]", play.Show());
            play.host.Tap("OK");
            Assert.Contains("screen: menu", play.Show());
        }
    }

    [Fact]
    public void TheAndroidBackKeyOnTheMenuAsksThenQuits()
    {
        using (Play play = Play.Returning())
        {
            play.host.Set("platform", "Android");
            // On the menu the back key asks to quit, and OK asks the engine to quit.
            play.host.Key(KeyCode.Escape);
            play.host.Wait(2);
            Assert.Contains("popup: Do you want exit the game? [OK] [Cancel] [Close]", play.Show());
            play.host.Tap("OK");
            Assert.True(Engine.quitRequested);
        }
    }

    [Fact]
    public void MuteAndSoundOnStopAndStartTheSoundsAndAreKept()
    {
        using (Play play = Play.Returning())
        {
            AudioSource music = GameObject.Find("Main").GetComponent<AudioSource>();
            play.host.Tap("Mute");
            play.host.Wait(1);
            Assert.False(music.isPlaying);
            Assert.Contains("[Sound]", play.Show());
            // The sources playing now are counted; a button tap while muted must not add a click
            // sound.
            int effects = Object.FindObjectsOfType<AudioSource>().Count(source => source.isPlaying);
            play.host.Tap("Twitter");
            Assert.Equal(effects, Object.FindObjectsOfType<AudioSource>().Count(source => source.isPlaying));
            // The next launch keeps the sound off until Sound is tapped.
            using (Play again = play.Again())
            {
                Assert.Contains("[Sound]", again.Show());
                Assert.False(GameObject.Find("Main").GetComponent<AudioSource>().isPlaying);
                again.host.Tap("Sound");
                again.host.Wait(1);
                Assert.True(GameObject.Find("Main").GetComponent<AudioSource>().isPlaying);
                Assert.Contains("[Mute]", again.Show());
            }
        }
    }

    [Fact]
    public void EffectsPlayFromCappedPoolsAndTheMusicFadesInAndLoops()
    {
        using (Play play = Play.Returning())
        {
            AudioSource music = GameObject.Find("Main").GetComponent<AudioSource>();
            // The music starts at half volume as it fades in.
            Assert.Equal(0.5f, music.volume, 3);
            play.Local(1, 2, 3, 4, 5, 6, 7, 8);
            AudioSource[] sources = Object.FindObjectsOfType<AudioSource>();
            // After the eight taps on points, sources of each effect stay within pools of at most
            // five and three.
            Assert.InRange(sources.Count(source => source.name == "StonePress"), 1, 5);
            Assert.InRange(sources.Count(source => source.name == "ButtonClick"), 1, 3);
            Assert.True(music.loop && music.isPlaying);
        }
    }
}
