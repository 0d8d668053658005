/*
 * Replays the opponent's moves received over the network. Stones, paths and points are found by
 * GameObject name, so the names must match on both clients, and the inherited move logic then runs
 * as for a local player.
 */
using UnityEngine;

public class OnlinePlayer : BasicPlayer
{
    public void StartGame(Player currentPlayer)
    {
        player = currentPlayer;
    }

    public void MoveStone(string stoneName, string currentPathName)
    {
        foreach (Stone stone in GameField.Instance.stones)
        {
            if (stone.gameObject.name == stoneName)
            {
                // player holds the opponent's color from StartGame, so a name that resolves to a
                // stone of the other color ends the call without moving anything.
                if (player == Player.Blue && !stone.isBlue)
                {
                    return;
                }
                else if (player == Player.Yellow && stone.isBlue)
                {
                    return;
                }
                currentStone = stone;
                break;
            }
        }
        foreach (StonePath path in GameField.Instance.allPathes)
        {
            if (path.gameObject.name == currentPathName)
            {
                currentPath = path;
                break;
            }
        }
        // The click sound and the Move coroutine start only when both a stone and a path have been
        // resolved.
        if (currentStone != null && currentPath != null)
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.ButtonClick);
            StartCoroutine(Move());
        }
    }

    public void PlaceStone(string pointName)
    {
        foreach (StonePoint stonePoint in GameField.Instance.stonePoints)
        {
            if (stonePoint.gameObject.name == pointName)
            {
                // Handled as if the point had been tapped on this device; an unknown name does
                // nothing.
                GameField.Instance.StonePointPressed(stonePoint);				
                return;
            }
        }
    }
}
