/// <summary>
/// A game first puts the six stones on the points, then slides them.
/// </summary>
public enum GameStage
{
    PutStonesToThePoints,
    MoveStones
}
