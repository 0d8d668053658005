/// <summary>
/// Lists three modes with None first, so a default GameMode value is None.
/// </summary>
public enum GameMode
{
    None,
    Local,
    Multiplayer
}
