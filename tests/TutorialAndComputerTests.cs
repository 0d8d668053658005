/*
 * xUnit tests that drive the game through a Play harness, tapping, typing, dragging and advancing
 * time, then reading the text from Show and the board from Board to check the tutorial slides and
 * the computer player. Named builds a first-run game with a name entered, and Again opens a second
 * run, which the tests use to check what carries over between runs. Several tests seed Random
 * first so that the computer's choices repeat.
 */
using UnityEngine;
using Xunit;

public class TutorialAndComputerTests
{
    /// <summary>
    /// Enters a name, closes the name dialog and waits three seconds so the first slide is already
    /// up.
    /// </summary>
    private static Play Named()
    {
        Play play = new Play();
        play.host.Type("NameInput", "Ann");
        play.host.Tap("NameClose");
        play.host.Wait(3);
        return play;
    }

    /// <summary>
    /// Reads the yellow glow sprite of a board point; a missing sprite counts as zero, so zero
    /// checks also pass when no glow object exists.
    /// </summary>
    private static float Glow(string point)
    {
        GameObject sprite = GameObject.Find(point + "YellowGlow");
        return sprite == null ? 0 : sprite.GetComponent<UISprite>().alpha;
    }

    [Fact]
    public void SlidesShowAtTheirTriggersLockTheRestAndAreShownOnce()
    {
        Random.InitState(5);
        using (Play play = Named())
        {
            Assert.Contains("input locked", play.Show());
            Assert.Contains("tutorial: Click 'Play local' to play the game [Skip]", play.Show());
            // While the slide locks input, tapping Twitter must open no URL.
            play.host.Tap("Twitter");
            Assert.DoesNotContain("OpenURL", play.Output);
            play.host.Tap("PlayLocal");
            play.host.Wait(3);
            Assert.Contains("tutorial: You have 3 stone. / You should put them in a line to win.", play.Show());
            play.Put(1);
            Assert.Contains("tutorial: You can choose who plays for each color.", play.Show());
            play.host.Tap("BlueAI");
            play.host.Wait(5);
            Assert.DoesNotContain("tutorial:", play.Show());
            play.Put(3);
            play.host.Wait(4);
            play.Put(8);
            play.host.Wait(4);
            // Rows are joined by '|' and points are numbered row by row: yellow put 1, 3 and 8,
            // and blue answered at 2, 5 and 9.
            Assert.Equal("Y B Y|. B .|. Y B", play.Board());
            Assert.Contains("tutorial: Now, you can move your stone to", play.Show());
            UnityEngine.Input.mousePosition = GameObject.Find("YellowStone1").transform.position;
            UnityEngine.Input.pointerHeld = true;
            play.host.Wait(0.5f);
            // Holding the stone at point 1 lights only Point4, the empty point below it; Point7 is
            // also empty but not next to point 1 and stays dark.
            Assert.True(Glow("Point4") > 0.9f && Glow("Point7") == 0);
            UnityEngine.Input.pointerHeld = false;
            play.host.Drag("YellowStone1", "Point4");
            Assert.DoesNotContain("tutorial:", play.Show());
            Assert.Equal(0, Glow("Point4"));
            // The finished slides must stay hidden in the next run, even after it starts a local
            // game.
            using (Play again = play.Again())
            {
                Assert.DoesNotContain("tutorial:", again.Show());
                again.Local(2);
                Assert.DoesNotContain("tutorial:", again.Show());
            }
        }
    }

    [Fact]
    public void SkipEndsTheTutorialForGood()
    {
        using (Play play = Named())
        {
            play.host.Tap("Skip");
            Assert.DoesNotContain("tutorial:", play.Show());
            Assert.DoesNotContain("input locked", play.Show());
            play.Local(1);
            Assert.DoesNotContain("tutorial:", play.Show());
            using (Play again = play.Again())
            {
                again.Local();
                // The wait goes well past the slide delays used above, so a late slide would show
                // up.
                again.host.Wait(51);
                Assert.DoesNotContain("tutorial:", again.Show());
            }
        }
    }

    [Fact]
    public void ASlideLeftOpenComesBackOnTheNextRun()
    {
        using (Play play = Named())
        {
            play.host.Tap("PlayLocal");
            play.host.Wait(3);
            Assert.Contains("tutorial: You have 3 stone.", play.Show());
            // The stone slide was never closed, so the new run shows it again once its trigger is
            // reached.
            using (Play again = play.Again())
            {
                Assert.DoesNotContain("tutorial:", again.Show());
                again.host.Tap("PlayLocal");
                again.host.Wait(3);
                Assert.Contains("tutorial: You have 3 stone.", again.Show());
            }
        }
    }

    [Fact]
    public void HoldingPlayOnlineStopsThePulseOfItsSlide()
    {
        using (Play play = Play.Returning(null, 5))
        {
            Assert.Contains("tutorial: Choose 'Play online' to play against online players [Skip]", play.Show());
            Transform button = GameObject.Find("PlayOnline").transform;
            UnityEngine.Input.mousePosition = button.position;
            UnityEngine.Input.pointerHeld = true;
            play.host.Wait(1);
            Vector3 held = button.localScale;
            play.host.Wait(0.5f);
            // While the button is held, its scale stays fixed; after release, the scale changes
            // again.
            Assert.True(held == button.localScale);
            UnityEngine.Input.pointerHeld = false;
            play.host.Wait(0.5f);
            Assert.False(held == button.localScale);
        }
    }

    [Fact]
    public void ASideSwitchedToTheComputerPutsAndSlidesItsStonesAfterOneToThreeSeconds()
    {
        Random.InitState(7);
        using (Play play = Play.Returning())
        {
            play.Local();
            play.host.Tap("YellowAI");
            play.host.Tap("BlueAI");
            // At 0.9 seconds no stone is down yet, and by 3.6 seconds yellow has put one, matching
            // the one to three second delay.
            play.host.Wait(0.9f);
            Assert.Contains("AI: yellow on, blue on, turn: Yellow", play.Show());
            Assert.Equal(". . .|. . .|. . .", play.Board());
            play.host.Wait(2.7f);
            Assert.Contains("Y", play.Board());
            play.host.Wait(15);
            string board = play.Board();
            Assert.Contains("MoveStones", play.Show());
            // With stones now being moved, the board must change within 3.5 seconds.
            play.host.Wait(3.5f);
            Assert.NotEqual(board, play.Board());
        }
    }

    [Fact]
    public void TheComputerTakesTheCentreThenBlocksThenWinsAndTakesACornerWithoutTheCentre()
    {
        Random.InitState(1);
        using (Play play = Play.Returning())
        {
            play.Local();
            play.host.Tap("BlueAI");
            play.Put(1);
            // Each 3.1 second wait passes the longest computer delay: blue takes the centre,
            // blocks at 3, then wins on the 3-5-7 diagonal.
            play.host.Wait(3.1f);
            Assert.Equal("Y . .|. B .|. . .", play.Board());
            play.Put(2);
            play.host.Wait(3.1f);
            Assert.Equal("Y Y B|. B .|. . .", play.Board());
            play.Put(9);
            play.host.Wait(3.1f);
            Assert.Contains("popup: Blue wins!", play.Show());
            Assert.Equal("Y Y B|. B .|B . Y", play.Board());
            play.host.Tap("PopupRestart");
            play.Put(5);
            play.host.Wait(3.1f);
            // With yellow on the centre, blue takes one of the four corners, chosen at random.
            Assert.Contains(play.Board(), new[] { "B . .|. Y .|. . .", ". . B|. Y .|. . .", ". . .|. Y .|B . .", ". . .|. Y .|. . B" });
        }
    }
}
