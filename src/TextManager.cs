/*
 * Keeps the game's player-facing strings in public static fields that other classes read directly.
 * Timer shows opponentTimeUp in its end-of-turn popup, and Tutorial.Start copies the tutorialSlide
 * fields into its slides. The fields are mutable rather than constants, so any code can change a
 * message at run time. Tutorial copies the slide texts only once, in Start, so a later change to
 * those fields does not reach slides that are already set up. A \n inside a string starts a new
 * line in the label.
 */
using UnityEngine;

public class TextManager {
    public static string lose = "You lose!";
    public static string win = "You win!";
    public static string timeUp = "Time is up.\nYou lose";
    public static string opponentTimeUp = "Time is up.\nYou win";
    /// <summary>
    /// The {0} placeholder means this string has to go through string.Format with one argument;
    /// shown as it is, the braces appear in the text.
    /// </summary>
    public static string finishLocalGame = "{0} wins!";
    public static string restartGame = "Do you want to\nstart the new game?";
    public static string exitGame = "Do you want\nexit the game?";
    public static string toMenu = "Do you want to\nexit the game?";
    public static string connectionLost = "Connection lost";
    public static string opponentDisconected = "Opponent disconnected!";
    public static string waitConnect = "Connecting to the server";
    public static string creatingRoom = "Creating a room";
    public static string joinedRoom = "Connecting to the room";
    public static string waitOpponent = "Waiting for the opponent";
    public static string hasntInternet = "Internet unavailable";
    public static string hasntConection = "Connection unavailable";
    public static string failConectedRoom = "Failed connection\nto the room";
    public static string failCreatedRoom = "Failed creation\nof the room";
    public static string notFoundOpponent = "Opponent not found";

    //Tutorial Slides Text

    public static string tutorialSlide0Text0 = string.Empty;
    /// <summary>
    /// Tutorial.Start copies tutorialSlideNText0, Text1 and Text2 into slides[N].text1, text2 and
    /// text3, and ShowSlide puts those into label1 to label3, so the field suffix here is one less
    /// than the slide field and label number.
    /// </summary>
    public static string tutorialSlide0Text1 = "Click 'Play local' to play the game";
    public static string tutorialSlide0Text2 = string.Empty;

    public static string tutorialSlide1Text0 = "You have 3 stone.";
    public static string tutorialSlide1Text1 = "You should put them in a line to win.";
    public static string tutorialSlide1Text2 = "Press any position for placing stone";

    public static string tutorialSlide2Text0 = "You can choose who plays for each color.";
    public static string tutorialSlide2Text1 = "Select AI to make it to play with the blue stones";
    public static string tutorialSlide2Text2 = string.Empty;

    public static string tutorialSlide3Text0 = "Now, you can move your stone to";
    public static string tutorialSlide3Text1 = "the new free position.";
    public static string tutorialSlide3Text2 = "For this, swipe any stone";

    public static string tutorialSlide4Text0 = string.Empty;
    public static string tutorialSlide4Text1 = "You can change your name any time";
    public static string tutorialSlide4Text2 = "The name will be used for playing online";

    public static string tutorialSlide5Text0 = string.Empty;
    public static string tutorialSlide5Text1 = string.Empty;
    public static string tutorialSlide5Text2 = "Choose 'Play online' to play against online players";

    /// <summary>
    /// Slide 6 is the one Timer marks ready when the seconds part of the countdown reads 10 in a
    /// local game.
    /// </summary>
    public static string tutorialSlide6Text0 = "Only 10 seconds left to make your turn";
    public static string tutorialSlide6Text1 = string.Empty;
    public static string tutorialSlide6Text2 = string.Empty;

    //Facebook
    public static string facebookText =  "I won in The Legend of Tapatan! Can you win too?";

}
