/*
 * Runs the board for a two-colour stone game in two stages. In placement, each press on a point
 * puts the mover's next hidden stone there. In the move stage, a pressed stone is dragged along
 * one of the paths from its point to an empty connected point. While a stone is held, Update feeds
 * the pointer to OnStoneMoved. Release then snaps the stone to the path end or sends it back.
 * Every completed placement or move ends in FinishTurn, which checks whether the mover's first
 * three stones lie on one line, shows the result or passes the turn, and switches stage once every
 * stone is active. currentStone, currentPath, offset and possiblePaths are shared by the select,
 * drag and release handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameField : MonoBehaviour {

    /// <summary>
    /// Largest XY distance between a released stone and its path's end point for the move to count.
    /// A stone released 0.2 from the end snaps there; at 0.3 it returns to its base position.
    /// </summary>
    const float DELTA_STONEPOINT_OFFSET = 0.25f;
    /// <summary>
    /// Threshold for switching paths mid-drag, used twice in OnStoneMoved: once against the
    /// pointer's projection and once against the stone's own distance from its point.
    /// </summary>
    const float DELTA_RESELECTSTONE_OFFSET = 0.1f;
    /// <summary>
    /// Tolerance for the collinearity test in IsWin, compared with twice the triangle area of three
    /// stone positions.
    /// </summary>
    const float EPS = 0.01f;

    public Stone[] stones;
    public StonePoint[] stonePoints;
    public StonePoint[] yellowWinPoints;
    public StonePoint[] blueWinPoints;

    /// <summary>
    /// Stone being dragged. While it is non-null, Update moves it every frame and OnStoneSelect
    /// ignores further selections.
    /// </summary>
    public Stone currentStone;
    /// <summary>
    /// Path the dragged stone is held to. It is chosen on the first OnStoneMoved after selection
    /// and reset to null when the stone is released.
    /// </summary>
    public StonePath currentPath;

    /// <summary>
    /// Stone position minus the pointer's world point at selection. It is added back during the
    /// drag so the stone keeps the grab offset instead of jumping to the pointer.
    /// </summary>
    Vector3 offset;

	/// <summary>
	/// Paths from the held stone's point to empty connected points; this is the candidate set
	/// SelectPath searches.
	/// </summary>
	public List<StonePath> possiblePaths;
	public StonePath[] allPathes;

    /// <summary>
    /// Turn indicators. UpdateCurrentPalyer fades the mover's indicator in and the other one out.
    /// </summary>
    public UITexture blueTurnField, yellowTurnField;

    #region Fading
    /// <summary>
    /// Finish handlers that remove themselves from the tween they were added to and clear the
    /// stored tween reference. Each turn change therefore adds them afresh instead of piling them
    /// up.
    /// </summary>
    EventDelegate onFadeOutFinished;
    EventDelegate onFadeInFinished;

    TweenAlpha taFadeIn;
    TweenAlpha taFadeOut;
    #endregion

    /// <summary>
    /// Result of the last IsWin check in FinishTurn. GameScreen reads it to skip the disconnect
    /// popup after a finished game.
    /// </summary>
    public bool hasWin = false;
    public Player currentPlayer;
    public GameStage currentGameStage;

    static GameField instance;

    public bool roundBlue
    {
        get
        {
            return currentPlayer == Player.Blue;
        }
    }

    /// <summary>
    /// Checked in order: false if the mover equals PhotonManager's onlinePlayer.player in
    /// multiplayer, false if the mover's colour has an active ComputerPlayer object, otherwise
    /// true.
    /// </summary>
    public bool LocalPlayerTurn
    {
        get
        {
            if (UIController.Instance.IsMultiplayer && currentPlayer == PhotonManager.Instance.onlinePlayer.player)
            {
                return false;
            }
            else if (UIController.Instance.gameScreen.bluePlayer.gameObject.activeInHierarchy && currentPlayer == Player.Blue)
            {
                return false;
            }
            else if (UIController.Instance.gameScreen.yellowPlayer.gameObject.activeInHierarchy && currentPlayer == Player.Yellow)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

	/// <summary>
	/// Found with FindObjectOfType on first access and cached. If no GameField exists it returns
	/// null and searches again on the next access.
	/// </summary>
	public static GameField Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GameField>();
			}
			return instance;
		}
	}
	
    /// <summary>
    /// Subscribes to every stone and point press, builds the fade handlers and turns off all path
    /// glow. possiblePaths and the fade delegates are created here, so presses and
    /// UpdateCurrentPalyer depend on Start having run.
    /// </summary>
    void Start()
    {
        foreach (Stone stone in stones)
        {
            stone.onPressed += OnStonePressed;
        }

        foreach (StonePoint point in stonePoints)
        {
            point.onPressed += OnStonePointPressed;
        }

        possiblePaths = new List<StonePath>();

        onFadeOutFinished = new EventDelegate(() =>
        {
            if (taFadeOut != null)
            {                
                taFadeOut.onFinished.Remove(onFadeOutFinished);
                taFadeOut = null;
            }
        });

        onFadeInFinished = new EventDelegate(() =>
        {
            if (taFadeIn != null)
            {                
                taFadeIn.onFinished.Remove(onFadeInFinished);                
                taFadeIn = null;
            }
        }); 

		foreach (StonePath path in allPathes) 
		{
			path.DisableGlow();
		}
    }

    /// <summary>
    /// Empties the points, drops any drag in progress and hides paths, then returns to placement
    /// with Yellow to move. The stage is set before the player so UpdateCurrentPalyer readies the
    /// points for placing.
    /// </summary>
    public void Restart()
    {
        // Clear stone points
        foreach(StonePoint point in stonePoints)
            point.Clear();

        currentStone = null;
        currentPath = null;

        offset = Vector3.zero;

		HidePaths();

        UpdateCurrentStage(GameStage.PutStonesToThePoints);
        UpdateCurrentPalyer(Player.Yellow);
    }	

    // for UI
    public void UpdateCurrentStage(GameStage newStage)
    {
        currentGameStage = newStage;
        // Placement: points take presses, while every stone is hidden and unclickable until
        // PutStone places it. Move stage: points stop accepting stones and stone colliders turn
        // on.
        if (newStage == GameStage.PutStonesToThePoints)
        {
            foreach (StonePoint point in stonePoints)
            {                
                point.button.GetComponent<Collider>().enabled = true;
            }
            foreach (Stone stone in stones)
            {               
                stone.button.GetComponent<Collider>().enabled = false;
                stone.gameObject.SetActive(false);
            }
        }
        else if (newStage == GameStage.MoveStones)
        {
            foreach (StonePoint point in stonePoints)
            {
                point.DisablePut();
            }

            foreach (Stone stone in stones)
            {                
                stone.button.GetComponent<Collider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Sets the mover and restarts the turn countdown. In placement it readies every point for the
    /// mover and disables all stone buttons. In the move stage it disables every stone, leaving
    /// ShowPlayerPossiblePaths to enable the mover's stones.
    /// </summary>
    public void UpdateCurrentPalyer(Player newPlayer)
    {
        currentPlayer = newPlayer;
        UIController.Instance.gameScreen.StartCountdown();

        if (currentGameStage == GameStage.PutStonesToThePoints)
        {
            foreach (StonePoint point in stonePoints)
                point.ReadyForStone(newPlayer);

            foreach (Stone stone in stones)
                stone.button.isEnabled = false;
        }
        else if (currentGameStage == GameStage.MoveStones)
        {
            HideStones();
        }             

        // 0.2-second crossfade: the mover's indicator goes to alpha 1 and the other to 0.
        // Player.None matches neither branch, so both indicators keep their alpha.
        if (currentPlayer == Player.Blue)
        {
            taFadeIn = TweenAlpha.Begin(blueTurnField.gameObject, 0.2f, 1);
            taFadeIn.onFinished.Add(onFadeInFinished);

            taFadeOut = TweenAlpha.Begin(yellowTurnField.gameObject, 0.2f, 0);
            taFadeOut.onFinished.Add(onFadeOutFinished);
        }
        else if (currentPlayer == Player.Yellow)
        {
            taFadeIn = TweenAlpha.Begin(yellowTurnField.gameObject, 0.2f, 1);
            taFadeIn.onFinished.Add(onFadeInFinished);

            taFadeOut = TweenAlpha.Begin(blueTurnField.gameObject, 0.2f, 0);
            taFadeOut.onFinished.Add(onFadeOutFinished);
        }
    }

    /// <summary>
    /// Gathers the mover's stone positions and returns false as soon as one is inactive, so no win
    /// is possible while that colour is still being placed. The test is the 2D cross product of
    /// points[0]-points[2] and points[1]-points[2], ignoring Z. For (0,0), (1,1), (2,2) it gives
    /// (-2)(-1)-(-1)(-2)=0, which is below EPS, so the stones count as a line.
    /// </summary>
    bool IsWin()
    {
        if (currentPlayer == Player.Blue)
        {
            List<Vector3> points = new List<Vector3>();
            foreach (Stone stone in stones)
            {
                if (stone.isBlue)
                {
                    if (stone.gameObject.activeInHierarchy)
                        points.Add(stone.transform.position);
                    else
                        return false;
                }
            }

            if (Mathf.Abs((points[0].x - points[2].x) * (points[1].y - points[2].y) - (points[1].x - points[2].x) * (points[0].y - points[2].y)) < EPS)
                return true;
        }
        else if (currentPlayer == Player.Yellow)
        {
            List<Vector3> points = new List<Vector3>();
            foreach (Stone stone in stones)
            {
                if (!stone.isBlue)
                {
                    if (stone.gameObject.activeInHierarchy)
                        points.Add(stone.transform.position);
                    else
                        return false;
                }
            }

            if (Mathf.Abs((points[0].x - points[2].x) * (points[1].y - points[2].y) - (points[1].x - points[2].x) * (points[0].y - points[2].y)) < EPS)
                return true;
        }

        return false;
    } 

	/// <summary>
	/// Linear search of allPathes for a path whose point1 and point2 equal the arguments in that
	/// order. A path stored as (p2, p1) does not match, and null comes back when nothing matches.
	/// </summary>
	public StonePath FindStonePathFromStonePoints(StonePoint p1, StonePoint p2)
	{
		StonePath result = null;
		foreach (StonePath path in allPathes) 
		{
			if(path.point1 == p1 && path.point2 == p2) 
			{
				return path;
			}
		}

		return result;
	}

    /// <summary>
    /// Collects the path from the stone's current point to each connected point holding no stone.
    /// The list is empty when every neighbour is occupied. Requires stone.stonePoint to be set.
    /// </summary>
    List<StonePath> FindPossiblePathsForStone(Stone stone)
    {
        List<StonePath> result = new List<StonePath>();        
		StonePoint[] connectedPoints = stone.stonePoint.connectedStonePoints;
		foreach (StonePoint point in connectedPoints) 
		{
            if (point.stone == null)
				result.Add(FindStonePathFromStonePoints(stone.stonePoint, point));
		} 
        return result;
    }

    /// <summary>
    /// Hides all glow, then for each stone of the mover's colour lights its open paths and enables
    /// its button. Enabling is skipped for a computer-controlled colour (see UpdateActiveStone).
    /// </summary>
    public void ShowPlayerPossiblePaths()
    {
        HidePaths();
        List<StonePath> possibleStonePaths = new List<StonePath>();

        foreach (Stone stone in stones)
        {
            if ((currentPlayer == Player.Blue && stone.isBlue) || (currentPlayer == Player.Yellow && !stone.isBlue))
            {
                possibleStonePaths = FindPossiblePathsForStone(stone);
                ShowPaths(possibleStonePaths, stone);

                UpdateActiveStone(stone, true);
            }
        }
    }

    void ShowPaths(List<StonePath> possibleStonePaths, Stone stone)
    {
        foreach (StonePath path in possibleStonePaths)
        {
            path.UpdateForStone(stone);
        }
    }

    /// <summary>
    /// Hides glow on every path except those whose currentStone is exeptStone, so the held stone's
    /// own paths stay lit while the rest go dark.
    /// </summary>
    public void HidePaths(Stone exeptStone = null)
    {
		foreach (StonePath path in allPathes) 
		{
            if (exeptStone != null && path.currentStone == exeptStone)
                continue;

			path.HideGlow();
		}
    }

    public void HideStones()
    {
        foreach (Stone stone in stones)
        {
            UpdateActiveStone(stone, false);
        }
    }

	/// <summary>
	/// Calls DisableGlow on every path, the same step Start runs at startup.
	/// </summary>
	public void DisablePathsGlow()
	{
		foreach (StonePath path in allPathes) 
		{
			path.DisableGlow();
		}
	}

    /// <summary>
    /// Disabling always applies. Enabling is skipped when the stone's colour has an active
    /// ComputerPlayer, so that colour's buttons stay off for local input.
    /// </summary>
    public void UpdateActiveStone(Stone stone, bool enable)
    {		
        if (stone.isBlue)
        {
            if (UIController.Instance.gameScreen.bluePlayer.gameObject.GetActive() && enable)
                return;
        }
        else if (!stone.isBlue)
        {
            if (UIController.Instance.gameScreen.yellowPlayer.gameObject.GetActive() && enable)
                return;
        }

        stone.button.isEnabled = enable;
    }

    /// <summary>
    /// Recomputes possiblePaths for the stone and hides the glow of other stones' paths. With
    /// isShowPaths it lights the stone's paths; otherwise it only enables the stone's button.
    /// </summary>
    public void UpdatePossiblePaths(Stone stone, bool isShowPaths)
    {
        possiblePaths.Clear();
        possiblePaths = FindPossiblePathsForStone(stone);
		HidePaths(stone);        
        if (isShowPaths)
            ShowPaths(possiblePaths, stone);
        else
            UpdateActiveStone(stone, true);
    }

    /// <summary>
    /// Takes the point on the pointer ray at the camera-to-stone distance, so the drag point stays
    /// at about the stone's depth.
    /// </summary>
    void Update()
    {
        if (currentStone != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 newPoint = ray.GetPoint((Camera.main.transform.position - currentStone.gameObject.transform.position).magnitude);
            OnStoneMoved(currentStone, newPoint);
        }
    }

    /// <summary>
    /// Only X and Y follow the pointer; Z is kept so the stone's depth does not change during a
    /// drag.
    /// </summary>
    public void OnStoneUpdatePosition(Stone stone, Vector3 pos)
    {
        stone.transform.position = new Vector3(pos.x, pos.y, stone.transform.position.z);
    }

    /// <summary>
    /// Keeps the held stone on a path. It binds to the nearest candidate on the first call and may
    /// switch to another nearest path while the stone is still close to its starting point. Then it
    /// projects the offset-corrected pointer onto the current path.
    /// </summary>
    public void OnStoneMoved(Stone stone, Vector3 point)
    {
        // First call after selection binds to the nearest candidate. With no candidates, as for a
        // blocked stone, the stone does not move.
        if (currentPath == null)
        {
            currentPath = SelectPath(point);
            if (currentPath != null)
                currentPath.EnablePoint1();
        }

        if (currentPath == null)
        {
            return;
        }

        // Nearest path to the raw pointer, which can differ from currentPath.
        StonePath path = SelectPath(point);
        Vector3 normalPointPos = path.GetPosition(point);

        if (normalPointPos != stone.stonePoint.transform.position)
        {
            Vector2 normalPointDir = new Vector2(normalPointPos.x - stone.stonePoint.transform.position.x,
                normalPointPos.y - stone.stonePoint.transform.position.y);
            float stoneToPointMag = normalPointDir.magnitude;

            // Switches only if the projection is over 0.1 from the start point and the stone
            // itself is still within 0.1 of it. A stone 0.05 from its point with the pointer
            // projected 0.3 along another path moves onto that path; a stone already 0.2 along its
            // path stays on it.
            if (stoneToPointMag > DELTA_RESELECTSTONE_OFFSET)
            {
                Vector2 stoneToPointDir = new Vector2(stone.transform.position.x - stone.stonePoint.transform.position.x,
                    stone.transform.position.y - stone.stonePoint.transform.position.y);
                if (stoneToPointDir.magnitude < DELTA_RESELECTSTONE_OFFSET * 1)
                {
                    currentPath = path;
                    currentPath.EnablePoint1();
                }
            }
        }

        // The grab offset is used only for the final projection, not for choosing a path above.
        point += offset;
        Vector3 pos = currentPath.GetPosition(point);
        OnStoneUpdatePosition(stone, pos);
    }

    #region Event Handlers

    /// <summary>
    /// A press with isSelected starts a drag. A release resolves the move first, then clears the
    /// drag state, because OnStoneRelease still reads currentStone and currentPath.
    /// </summary>
    public void OnStonePressed(Stone stone, bool isSelected)
    {
        if (isSelected)
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.ButtonClick);
            OnStoneSelect(stone);
        }
        else
        {
            OnStoneRelease();
            currentPath = null;
            currentStone = null;
            offset = Vector3.zero;
        }
    }

    /// <summary>
    /// Ignores point presses unless LocalPlayerTurn holds. StonePointPressed is public and has no
    /// such check.
    /// </summary>
    void OnStonePointPressed(StonePoint stonePoint)
    {
        if (!Instance.LocalPlayerTurn)
        {
            return;
        }

        StonePointPressed(stonePoint);
    }

    /// <summary>
    /// Acts only during placement. It advances tutorial slide 2 if unfinished and puts the first
    /// inactive stone of the mover's colour on the point. It then broadcasts the placement in
    /// multiplayer when LocalPlayerTurn holds, and ends the turn. If no inactive stone of that
    /// colour is left, nothing is placed but the turn still ends.
    /// </summary>
    public void StonePointPressed(StonePoint stonePoint)
    {
        if (currentGameStage == GameStage.PutStonesToThePoints)
        {
            if (Tutorial.Instance.slides[2].state != TutorialSlide.State.Complete)
            {
                Tutorial.Instance.SetReadySlide(2);
                Tutorial.Instance.NextSlide();
            }
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.StonePress);            
            foreach (Stone stone in stones)
            {
                if (((!stone.isBlue && currentPlayer == Player.Yellow) || (stone.isBlue && currentPlayer == Player.Blue)) && !stone.gameObject.activeInHierarchy)
                {
                    stonePoint.PutStone(stone);
                    break;
                }
            }
            if (UIController.Instance.IsMultiplayer && LocalPlayerTurn)
            {
                PhotonManager.Instance.photonView.RPC("OnStonePlaced", PhotonTargets.Others, stonePoint.gameObject.name);
            }
            FinishTurn();
        }
    }

    /// <summary>
    /// Ignored while another stone is held. Stores the grab offset between the stone and the
    /// pointer's world point at the stone's depth, then finds and lights the stone's open paths.
    /// </summary>
    public void OnStoneSelect(Stone stone)
    {
        if (currentStone != null)
            return;        

        currentStone = stone;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 newPoint = ray.GetPoint((Camera.main.transform.position - currentStone.gameObject.transform.position).magnitude);

        offset = currentStone.gameObject.transform.position - newPoint;

        UpdatePossiblePaths(stone, true);      

        if (Tutorial.Instance.IsActiveSlide(2) && stone == currentStone)
        {
            Tutorial.Instance.slides[2].StopTargetScale();
        }
    }

    /// <summary>
    /// Raises the "winsCount" key in PlayerPrefs, which starts at 0 when absent, then reports the
    /// score.
    /// </summary>
    public void WinGame()
    {
        int winCount = PlayerPrefs.GetInt("winsCount");
        winCount++;
        PlayerPrefs.SetInt("winsCount", winCount);
        PlayServicesManager.Instance.ReportScoreToBoard();
    }

    /// <summary>
    /// On a win it logs an analytics event, shows the local or multiplayer result popup, sets the
    /// mover to None and stops the timer. Without a win it passes the turn. In placement it then
    /// switches to the move stage once every stone is active, and in the move stage it calls
    /// CheckAvailablePaths.
    /// </summary>
    public void FinishTurn()
    {
        hasWin = IsWin();
        if (hasWin && currentPlayer != Player.None)
        {
            GA.API.Design.NewEvent(currentPlayer.ToString() + "Win");

            if (UIController.Instance.currentGameMode == GameMode.Local)
            {
                UIController.Instance.uiPopup.ShowFinishGameMessage(string.Format(TextManager.finishLocalGame, currentPlayer),
                    UIController.Instance.RestartGame,
                    null,
                    (buttonEvent) =>
                    {
                        if (buttonEvent == UIPopup.ButtonEvent.Menu)
                        {
                            UIController.Instance.gameScreen.ChangeToMenuMode();
                        }
                    }, true, true, false);
            }
            else
            {
                // A winning mover equal to onlinePlayer.player shows the lose text here. Otherwise
                // WinGame records the win and the win text is shown.
                if (currentPlayer == PhotonManager.Instance.onlinePlayer.player)
                {
                    UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.lose,
                        UIController.Instance.gameScreen.RestartMultiplayerGame,
                        null,
                        (buttonEvent) =>
                        {
                            if (buttonEvent == UIPopup.ButtonEvent.Menu)
                            {
                                UIController.Instance.gameScreen.ChangeToMenuMode();
                            }
                        }, true, false, true);
                }
                else
                {
                    WinGame();
                    UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.win,
                        UIController.Instance.gameScreen.RestartMultiplayerGame,
                        null,
                        (buttonEvent) =>
                        {
                            if (buttonEvent == UIPopup.ButtonEvent.Menu)
                            {
                                UIController.Instance.gameScreen.ChangeToMenuMode();
                            }
                        }, true, false, true);
                }
            }
            // UpdateCurrentPalyer restarts the countdown, so the timer must be stopped after this
            // call, not before.
            UpdateCurrentPalyer(Player.None);
            UIController.Instance.gameScreen.timer.StopCountdown();

        }
        else if (!hasWin)
        {
            // A room with one player is reported to PhotonManager as an opponent disconnect before
            // the turn passes.
            if (UIController.Instance.currentGameMode == GameMode.Multiplayer
                && PhotonNetwork.room.playerCount == 1)
            {
                PhotonManager.Instance.OpponentDisconected();
            }
            // The turn passes before the stage check, so the move stage starts with the next
            // player readied by UpdateCurrentPalyer.
            if (currentPlayer == Player.Blue)
                UpdateCurrentPalyer(Player.Yellow);
            else if (currentPlayer == Player.Yellow)
                UpdateCurrentPalyer(Player.Blue);

            if (currentGameStage == GameStage.PutStonesToThePoints)
            {
                // Check if all stones are on the field
                foreach (Stone stone in stones)
                {
                    if (!stone.gameObject.activeInHierarchy)
                    {
                        return;
                    }
                }
                // Tutorial slide 3 opens the first time placement completes, closing any open
                // popup first.
                if (Tutorial.Instance.slides[3].state != TutorialSlide.State.Complete)
                {
                    if (UIController.Instance.uiPopup.gameObject.activeInHierarchy)
                    {
                        UIController.Instance.uiPopup.HidePopup();
                    }
                    Tutorial.Instance.SetReadySlide(3);
                    Tutorial.Instance.NextSlide();
                }
                UpdateCurrentStage(GameStage.MoveStones);
            }
            else if (currentGameStage == GameStage.MoveStones)
            {
                CheckAvailablePaths();
            }
        }
    }

    /// <summary>
    /// Adds up the open paths of every stone of the mover's colour.
    /// </summary>
    void CheckAvailablePaths()
    {
        int possiblePathesCount = 0;
        foreach (Stone stone in stones)
        {
            if ((currentPlayer == Player.Blue && stone.isBlue) || (currentPlayer == Player.Yellow && !stone.isBlue))
            {
                possiblePathesCount += FindPossiblePathsForStone(stone).Count;
            }
        }
    }

    /// <summary>
    /// Without a bound path it only re-lights the mover's options. Otherwise it turns off the
    /// path's start marker, hides other glow and resolves the move.
    /// </summary>
    public void OnStoneRelease()
    {
        if (currentPath == null)
        {
            ShowPlayerPossiblePaths();
            return;
        }
        currentPath.DisablePoint1();
		HidePaths(currentStone);
        OnStoneRelease(currentStone, currentPath);
    }

    public void UpdateStones()
    {
        foreach (Stone stone in stones)
        {
            stone.SetBasePosition();
        }
    }

    /// <summary>
    /// The move counts only if the stone's XY is within DELTA_STONEPOINT_OFFSET of the path's end
    /// point. It then snaps there, takes over the point, broadcasts when local and ends the turn.
    /// Otherwise the stone returns to its base position and currentStone is cleared.
    /// </summary>
    public void OnStoneRelease(Stone stone, StonePath stonePath)
    {
        StonePoint point = stonePath.GetEndPoint();
        SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.StonePress);

        // With the end at (1,0) and the stone at (0.85,0.1), the distance is about 0.18, below
        // 0.25, so the move is accepted.
        if ((new Vector2(point.transform.position.x, point.transform.position.y) - 
            new Vector2(stone.gameObject.transform.position.x, stone.gameObject.transform.position.y)).magnitude
            < DELTA_STONEPOINT_OFFSET)
        {
            stone.transform.position = point.transform.position;
            // Frees the previous point before stone.stonePoint is overwritten on the next line.
            stone.stonePoint.Clear();
            stone.stonePoint = point;
            point.stone = stone;
            if (UIController.Instance.IsMultiplayer && Instance.LocalPlayerTurn)
            {
                PhotonManager.Instance.photonView.RPC("OnStoneReleased", PhotonTargets.Others, stone.gameObject.name, stonePath.gameObject.name);
                HidePaths();
            }

            if (Tutorial.Instance.IsActiveSlide(3))
            {
                Tutorial.Instance.NextSlide();
            }

            FinishTurn();
        }
        else
        {
            if (Tutorial.Instance.IsActiveSlide(3) && stone == currentStone)
            {
                Tutorial.Instance.slides[3].StartTargetScale();
            }
            stone.SetBasePosition();
            currentStone = null;
        }

        // Read after FinishTurn may have switched the mover, so it reflects the next player.
        if (Instance.LocalPlayerTurn)
            ShowPlayerPossiblePaths();
    }

    /// <summary>
    /// Returns the candidate with the smallest GetDistance to the point. The first one wins ties,
    /// and null is returned when possiblePaths is empty.
    /// </summary>
    StonePath SelectPath(Vector3 point)
    {
        float mindist = float.MaxValue;
        StonePath selectedPath = null;
        foreach (StonePath path in possiblePaths)
        {
            float distance = path.GetDistance(point);
            if (distance < mindist)
            {
                mindist = distance;
                selectedPath = path;
            }
        }
        return selectedPath;
    }

    #endregion
}
