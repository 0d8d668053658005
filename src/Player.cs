/// <summary>
/// A side of the board; None is no side, as after a finished game.
/// </summary>
public enum Player
{
    None,
    Yellow,
    Blue
}
