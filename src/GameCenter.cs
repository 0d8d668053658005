/*
 * Opens the Game Center leaderboard UI for the fixed best_players board over all time. Instance
 * finds the scene's GameCenter on first use and caches it.
 */
using UnityEngine;

public class GameCenter : MonoBehaviour {
    
    private const string LEADER_BOARD_ID = "best_players";

    public UIButton gameCenterButton; 

    private static GameCenter instance;
    public static GameCenter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameCenter>();        
            }
            return GameCenter.instance;
        }
    }

    public void OnGameCenterPressed()
    {
        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowLeaderboardUI(LEADER_BOARD_ID, UnityEngine.SocialPlatforms.TimeScope.AllTime);
    }

}
