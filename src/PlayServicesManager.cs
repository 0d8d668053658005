/*
 * Signs in to Google Play Games on Awake and keeps the "winsCount" preference in step with the
 * leaderboard. After a plain sign-in it stores and reports the larger of the local count and the
 * board's score. Opening the leaderboard signs in first when needed, and ReportScoreToBoard sends
 * the stored count.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class PlayServicesManager : MonoBehaviour
{
	private const string LEADER_BOARD_ID                 = "YOUR_LEADERBOARD_ID";
	public UIButton playButton;

	private static PlayServicesManager instance;
	public static PlayServicesManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PlayServicesManager>();
			}
			return instance;
		}
	}

	public void OnPlayBtnPressed()
	{
		ShowLeaderboard();
	}

	void Awake()
	{
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		LogIn();
	}

	public void LogIn(Action onSuccess = null)
	{
		Social.localUser.Authenticate((bool success) =>
			{
				if (success)
				{
					Debug.Log("Login Sucess");
					if (onSuccess != null)
					{
						// A caller's callback replaces the score sync, so signing in from
						// ShowLeaderboard only opens the board.
						onSuccess();
						return;
					}
					int localValue = PlayerPrefs.GetInt("winsCount");					
					// The board has no score of the user until LoadScores has loaded it.
					ILeaderboard leaderboard = Social.CreateLeaderboard();
					leaderboard.id = LEADER_BOARD_ID;
					leaderboard.LoadScores((bool loaded) =>
						{
							// The larger value wins: local 7 and board 5 give 7. A failed load
							// counts the board as 0, which leaves the local value.
							int maxValue = Math.Max(localValue, loaded ? (int)leaderboard.localUserScore.value : 0);
							PlayerPrefs.SetInt("winsCount", maxValue);
							Social.ReportScore(maxValue, LEADER_BOARD_ID, null);
						});
				}
				else
				{
					Debug.Log("Login failed");
				}
			});
	}

	private void ShowLeaderboard()
	{
		if (!Social.localUser.authenticated)
		{
			LogIn(Social.ShowLeaderboardUI);
			return;
		}
		Social.ShowLeaderboardUI();
	}

	public void ReportScoreToBoard()
	{
		if (Social.localUser.authenticated)
		{
			// Reports only for a user who is already signed in; authentication runs again, and
			// ReportScore sends the count on success.
			Social.localUser.Authenticate(ReportScore);
		}
	}

	void ReportScore(bool success)
	{
		if (success)
		{
			Debug.Log("Authentication successful");
			Social.ReportScore(PlayerPrefs.GetInt("winsCount"), LEADER_BOARD_ID, (result) =>
				{

					if (result)
					{
						Debug.Log("Successfully reported winsCount, Virgin:" + PlayerPrefs.GetInt("winsCount"));
					}
					else
					{
						Debug.Log("Failed to report winsCount");
					}
				});
		}
		else
		{
			Debug.Log("Failed to authenticate");
		}
	}

}
