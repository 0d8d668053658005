/*
 * Runs online matchmaking and the networked match. FindGame or RestartGame shows a loading popup
 * and checks the internet; InternetAvailable then sets findGame, and Update steps through
 * connection states. It connects when disconnected and, in the lobby, joins an open room with one
 * player or creates a two-player room. OnJoinedRoom decides roles: the second player to arrive
 * picks colors, sends them to the other side by RPC and starts at once, while the first waits up
 * to 20 seconds in WaitOpponent. During play, the opponent's moves arrive as RPCs and are handed
 * to onlinePlayer, and StopConnection clears the flags and disconnects on cancel, pause or
 * restart.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;
using System.Collections;

public class PhotonManager : Photon.MonoBehaviour
{
	/// <summary>
	/// None while idle or searching, PlayerFound once SetPlayer arrives, and Room once StartGame
	/// has set up the match.
	/// </summary>
	public enum State
	{
		None,
		Room,
		PlayerFound
	}

	/// <summary>
	/// Seconds WaitOpponent allows before giving up.
	/// </summary>
	public const float WAIT_OPPONENT_TIME                = 20.0f;

	/// <summary>
	/// Retries allowed after failed room joins before OnPhotonJoinRoomFailed stops.
	/// </summary>
	private const int JOIN_ROOM_MAX_TRY_COUNT            = 5;

	

	public Player otherPlayer;
	public OnlinePlayer onlinePlayer;

	public State currentState;

	private static PhotonManager instance;

    public static PhotonManager Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PhotonManager>();              
            }
            return instance;
        }
    }

    private int joinRoomTryCount;
    public bool findGame;

    public bool searchOpponent;
    private float waitingTime;
    /// <summary>
    /// Last connection state seen by Update, so each state change is acted on only once.
    /// </summary>
    private PeerState oldState;
    /// <summary>
    /// Limits the lobby step to one join or create per FindGame call.
    /// </summary>
    private bool startJoiningRoom;

    public void FindGame()
    {
        searchOpponent = true;
        waitingTime = 0;
        startJoiningRoom = false;
        UIController.Instance.UpdateLock(false);
        UIController.Instance.uiPopup.ShowLoadingMessage(TextManager.waitConnect, StopConnection, (buttonEvent) =>
            {
                if (buttonEvent == UIPopup.ButtonEvent.Close)
                {
                    UIController.Instance.UpdateMenuButtons(true);                    
                }
            }, true);
		InternetChecker.Instance.CheckInternet(null);
    }

	/// <summary>
	/// Works like FindGame, but first resets the field, drops the current connection and stops the
	/// timer; closing its popup returns the game screen to menu mode.
	/// </summary>
	public void RestartGame()
	{
		GameField.Instance.Restart();
		StopConnection();
		UIController.Instance.gameScreen.timer.StopCountdown();
		searchOpponent = true;
		waitingTime = 0;
		startJoiningRoom = false;
		UIController.Instance.UpdateLock(false);
		UIController.Instance.uiPopup.ShowLoadingMessage(TextManager.waitConnect, StopConnection, (buttonEvent) =>
			{
			if (buttonEvent == UIPopup.ButtonEvent.Close)
				{
					UIController.Instance.gameScreen.ChangeToMenuMode();
				}
			}, true);
		InternetChecker.Instance.CheckInternet(null);
	}

    void Update()
    {
        // findGame is set only by InternetAvailable and cleared by OnJoinedRoom and
        // StopConnection, so the connection steps run only between those calls.
        if (!findGame)
        {
            return;
        }
        if (oldState ==PhotonNetwork.connectionStateDetailed)
        {
            return;
        }
        oldState = PhotonNetwork.connectionStateDetailed;

        // A room session that falls back to a fresh peer state is treated as a lost connection.
        if (currentState == State.Room &&
            PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            OnDisconnectedFromPhoton();
            return;
        }

        switch (PhotonNetwork.connectionStateDetailed)
        {
            case PeerState.PeerCreated:
            case PeerState.Disconnected:
                // Photon matches only clients that connected with the same version string.
                PhotonNetwork.ConnectUsingSettings("0.1");
                break;
            case PeerState.JoinedLobby:
                if (startJoiningRoom)
                {
                    return;
                }
                startJoiningRoom = true;
                // Takes the first open, listed room with exactly one player, so full rooms and
                // empty ones are passed over.
                RoomInfo[] rooms =   PhotonNetwork.GetRoomList();
                bool foundedRoom = false;
                foreach (RoomInfo room in rooms)
                {
                    if (!room.open)
                    {
                        continue;
                    }
                    if (room.removedFromList)
                    {
                        continue;
                    }
                    if (room.playerCount == 1)
                    {                        
                        PhotonNetwork.JoinRoom(room.name);
                        foundedRoom = true;
                        UIController.Instance.uiPopup.UpdateMessage(TextManager.joinedRoom);

                        break;
                    }                    
                }

                if (!foundedRoom)
                {
                    // A new GUID gives a room name that won't clash with other rooms, and
                    // maxPlayers = 2 keeps the room to one match.
                    string roomName =  System.Guid.NewGuid().ToString();
                    RoomOptions roomOption = new RoomOptions();
                    roomOption.maxPlayers = 2;
                    PhotonNetwork.CreateRoom(roomName, roomOption,null);
                    UIController.Instance.uiPopup.UpdateMessage(TextManager.creatingRoom);
                }                
                break;
        }
    }

    void MirroringGameField()
    {
		// Passes true when the opponent plays Yellow.
		UIController.Instance.MirroringGameField(otherPlayer == Player.Yellow);
    }

    private Player GetRandomPlayer()
    {
        // Range with int bounds excludes the top value, so ran is 0 (Yellow) or 1 (Blue), each
        // half the time.
        int ran = Random.Range(0, 2);
        switch (ran)
        {
            case 0:
                return Player.Yellow;
            default:
                return Player.Blue;
        }
    }
    #region RPCs

    [RPC]
    public void SetPlayer(string currentPlayer)
    {
        // The string is the color the sender chose for this client, so the opponent gets the other
        // color: "Blue" makes otherPlayer Yellow and any other text makes it Blue. Setting
        // PlayerFound ends this client's WaitOpponent loop, which then calls StartGame.
        otherPlayer = Player.None;
        if (currentPlayer == "Blue")
        {
            otherPlayer = Player.Yellow;
        }
        else
        {
            otherPlayer = Player.Blue;
        }
        MirroringGameField();
        currentState = State.PlayerFound;
    }

    [RPC]
    public void OnStoneReleased(string stoneName, string currentPathName)
    {
        // Called by the other client with the names of its stone and path; onlinePlayer resolves
        // them locally.
        onlinePlayer.MoveStone(stoneName, currentPathName);
    }

    [RPC]
    public void OnStonePlaced(string pointName)
    {
        onlinePlayer.PlaceStone(pointName);        
    }
    #endregion
    public void InternetIsNotAvailable()
    {
        UIController.Instance.uiPopup.UpdateMessage(TextManager.hasntInternet);
        UIController.Instance.uiPopup.SetAnimation(false);
    }

    public void HasntConection()
    {
        UIController.Instance.uiPopup.UpdateMessage(TextManager.hasntConection);
        UIController.Instance.uiPopup.SetAnimation(false);
    }

    public void InternetAvailable()
    {
        // This is the only place findGame becomes true, which lets Update start the connection
        // steps.
        findGame = true;
    }

    public IEnumerator WaitOpponent()
    {
        waitingTime = 0;
        while (currentState != State.PlayerFound && searchOpponent)
        {
            yield return new WaitForEndOfFrame();
            // WaitForEndOfFrame resumes once per frame, so summing deltaTime gives elapsed
            // seconds. Past 20 s the client disconnects if still connected and reports that no
            // opponent was found. The loop also ends when searchOpponent is cleared, and StartGame
            // is then not called.
            waitingTime += Time.deltaTime;
            if (waitingTime > WAIT_OPPONENT_TIME)
            {
                if (PhotonNetwork.networkingPeer.PeerState != ExitGames.Client.Photon.PeerStateValue.Disconnected)
                {
                    currentState = State.None;
                    PhotonNetwork.Disconnect();                   
                } 
                UIController.Instance.uiPopup.UpdateMessage(TextManager.notFoundOpponent);
                UIController.Instance.uiPopup.SetAnimation(false);
                yield break;
            }
        }
        if (currentState == State.PlayerFound && searchOpponent)
        {
            StartGame();
		}
    }

	public void StopConnection()
	{
		searchOpponent = false;
		findGame = false;
		waitingTime = 0;
		currentState = State.None;
		if (PhotonNetwork.networkingPeer.PeerState != ExitGames.Client.Photon.PeerStateValue.Disconnected)
		{
			PhotonNetwork.Disconnect();
		}
	}

	public void StartGame()
	{
        // A room with no one else counts as a failed join: the search restarts through FindGame
        // and the try counter grows.
        if (PhotonNetwork.otherPlayers.Length == 0)
        {
            currentState = State.None;
            UIController.Instance.uiPopup.UpdateMessage(TextManager.failConectedRoom);
            FindGame();
            joinRoomTryCount++;
            return;
        }
		UIController.Instance.UpdateGameMode(GameMode.Multiplayer);
		PhotonPlayer other = PhotonNetwork.otherPlayers[0];
        string otherName = other.name;
        // The name comes from the "name" property each client sets in OnJoinedRoom, falling back
        // to the player's Photon name.
        if (other.customProperties.ContainsKey("name"))
        {
            otherName = other.customProperties["name"].ToString();
        }
        MirroringGameField();
        string localName = UIController.Instance.menuInputName.label.text;
        // The first argument is always the Yellow player's name and the second the Blue player's.
        // With the opponent on Yellow it is (opponent, local), otherwise (local, opponent).
        UIController.Instance.UpdatePlayersNames(otherPlayer == Player.Yellow ? otherName : localName, otherPlayer == Player.Yellow ? localName : otherName);
		// onlinePlayer gets the opponent's color, so it only moves stones of that color.
		onlinePlayer.StartGame(otherPlayer);
        UIController.Instance.RestartGame();
        UIController.Instance.startGame = true;
        currentState = State.Room;
        // The screen switches to the game state only in the popup's hide callback.
        UIController.Instance.uiPopup.HidePopup((buttonEvent) =>
        {
            UIController.Instance.UpdateState(UIController.State.Game);
        });        
	}

	void OnApplicationPause(bool pauseStatus)
	{
        if (pauseStatus)
        {
			// Pausing during a search or a room session ends the connection and shows the
			// disconnect screen, but only in multiplayer mode.
			if (currentState == State.Room || searchOpponent)
            {
                if (UIController.Instance.IsMultiplayer)
                {
                    StopConnection();
                    UIController.Instance.gameScreen.NetworkDisconnected();
                }
				
			}
        }		
	}

    public void OpponentDisconected()
    {
        PhotonNetwork.Disconnect();
        // A win or lose message already on the popup is not replaced by the opponent-left notice.
        if (UIController.Instance.uiPopup.gameObject.activeInHierarchy)
        {
            if (UIController.Instance.uiPopup.messageLabel.text == TextManager.win||
                UIController.Instance.uiPopup.messageLabel.text == TextManager.lose)
            {
                return;
            }
        }
        UIController.Instance.gameScreen.OpponentDisconnected();
        
    }

	public void OnJoinedRoom()
	{
        // Stops Update's connection steps now that a room is joined, and resets the retry count.
        findGame = false;
        joinRoomTryCount = 0;
        PhotonPlayer thisPLayer = PhotonNetwork.player;
        ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
        // The other client reads this in StartGame to show this player's name.
        ht.Add("name", UIController.Instance.menuInputName.label.text);        
        thisPLayer.SetCustomProperties(ht);       
		// Two players means this client arrived second: it picks the opponent's color, tells the
		// other side through SetPlayer and starts right away.
		if (PhotonNetwork.room.playerCount == 2)
		{
			otherPlayer = GetRandomPlayer();
			photonView.RPC("SetPlayer", PhotonTargets.Others, otherPlayer.ToString());
			StartGame();			
		}
		else
		{            
            UIController.Instance.uiPopup.UpdateMessage(TextManager.waitOpponent);
            StartCoroutine(WaitOpponent());
		}        
	}

	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
        // The counter counts up from 0 on each failure, so up to five retries are made before it
        // is reset and the failure message is left up.
        if (joinRoomTryCount < JOIN_ROOM_MAX_TRY_COUNT)
        {
            UIController.Instance.uiPopup.UpdateMessage(TextManager.failConectedRoom);
            FindGame();
            joinRoomTryCount++;
        }
        else
        {
            joinRoomTryCount = 0;
            UIController.Instance.uiPopup.UpdateMessage(TextManager.failConectedRoom);
            UIController.Instance.uiPopup.SetAnimation(false);            
        }
	}

    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        UIController.Instance.uiPopup.UpdateMessage(TextManager.failCreatedRoom);
        UIController.Instance.uiPopup.SetAnimation(false);
    }

	public void OnDisconnectedFromPhoton()
	{
        // Acts only once per match: the state drops to None first, so a second call, whether from
        // Update's check or from Photon, returns here.
        if (currentState != State.Room)
        {
            return;
        }
		currentState = State.None;
		if (UIController.Instance.currentGameMode == GameMode.Multiplayer && 
            UIController.Instance.currentState == UIController.State.Game	)
		{
			if (UIController.Instance.uiPopup.gameObject.activeInHierarchy)
			{
				// A finished match or an opponent-left message stays on screen instead of the
				// network notice.
				if (UIController.Instance.uiPopup.messageLabel.text == TextManager.win ||
					UIController.Instance.uiPopup.messageLabel.text == TextManager.lose || 
                    UIController.Instance.uiPopup.messageLabel.text == TextManager.opponentDisconected)
				{
					return;
				}
			}            
			UIController.Instance.gameScreen.NetworkDisconnected();
		}
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("OnPhotonPlayerDisconnected " + otherPlayer);
		// Reports the opponent leaving only while onlinePlayer has no stone in progress.
		if (otherPlayer != PhotonNetwork.player)
		{
		    if (onlinePlayer.currentStone == null)
		    {
				OpponentDisconected();
		    }		    
		}		
	}
}
