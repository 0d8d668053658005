/*
 * Handles the in-game screen around the board. The per-colour AI switches toggle the
 * ComputerPlayer objects, and the restart and menu buttons go through confirmation popups.
 * End-of-game popups for disconnects and timeouts offer a restart or a return to the menu. Local
 * games restart through UIController and multiplayer games through PhotonManager. It also owns the
 * 60-second turn timer that GameField restarts on each turn change, and can flip the board and
 * stones by 180 degrees.
 */
using UnityEngine;

public class GameScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds per turn, passed to the timer on every StartCountdown.
    /// </summary>
    const float COUNTDDOWN_TIME = 60f;

    public UIButton restartButton;
    public UIButton menuButton;

    public Switcher yellowAI;
    public Switcher blueAI;

    public UILabel blueName;
    public UILabel yellowName;

    public ComputerPlayer bluePlayer;
    public ComputerPlayer yellowPlayer;

    public GameObject gameField;
    public GameObject stones;

    public bool isMirroring;

    public Timer timer;

    /// <summary>
    /// Subscribes to both AI switches and starts with both computer players off, whatever the
    /// switches' initial values.
    /// </summary>
    void Start()
    {
        yellowAI.onChanged += YellowChanged;
        blueAI.onChanged += BlueChanged;
        DisableAI();
        restartButton.pressSound = SoundEffectsTypes.ButtonClick;
        menuButton.pressSound = SoundEffectsTypes.ButtonClick;
    }

    public void DisableAI()
    {
        yellowPlayer.gameObject.SetActive(false);
        bluePlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the computer player for each colour whose switch value is false. A true value
    /// leaves that player as it is.
    /// </summary>
    public void UpdateAI()
    {
        if (!yellowAI.value)
        {
            yellowPlayer.gameObject.SetActive(true);
        }
        if (!blueAI.value)
        {
            bluePlayer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A true switch value deactivates that colour's ComputerPlayer and a false value activates it.
    /// </summary>
    void YellowChanged(bool value)
    {
        yellowPlayer.gameObject.SetActive(!value);
    }

    void BlueChanged(bool value)
    {
        // Changing the blue switch also advances tutorial slide 2 if it is active.
        if (Tutorial.Instance.IsActiveSlide(2))
        {
            Tutorial.Instance.NextSlide();
        }
        bluePlayer.gameObject.SetActive(!value);
    }

    public void OnRestartButtonPressed()
    {
        if (UIController.Instance.currentGameMode == GameMode.Local)
        {
            UIController.Instance.uiPopup.ShowConfirmationMessage(TextManager.restartGame,
                UIController.Instance.RestartGame, null, null, true, true);
        }
        else
        {
            UIController.Instance.uiPopup.ShowConfirmationMessage(TextManager.restartGame,
                RestartMultiplayerGame, null, null, true, false);
        }
    }

    /// <summary>
    /// Rotates both objects 180° about Z only when the requested state differs, so repeating the
    /// same value does not flip them back.
    /// </summary>
    public void MirroringGameField(bool value)
    {
        if (value != isMirroring)
        {
            gameField.gameObject.transform.Rotate(new Vector3(0, 0, 180));
            stones.gameObject.transform.Rotate(new Vector3(0, 0, 180));
        }

        isMirroring = value;
    }

    /// <summary>
    /// Clears both computer players' held stones before the board is reset.
    /// </summary>
    public void RestartGame()
    {
        yellowPlayer.currentStone = null;
        bluePlayer.currentStone = null;
        GameField.Instance.Restart();
    }

    public void OnMenuButtonPressed()
    {
        UIController.Instance.uiPopup.ShowConfirmationMessage(TextManager.toMenu, null, null, (buttonEvent) =>
        {
            if (buttonEvent == UIPopup.ButtonEvent.OK)
            {
                UIController.Instance.gameScreen.ChangeToMenuMode();
            }
        }, true, true);
    }

    /// <summary>
    /// On Android the Escape (back) key calls Tutorial.Hide first and asks for menu confirmation
    /// only when it returns true.
    /// </summary>
    void Update()
    {
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            if (Tutorial.Instance.Hide())
                OnMenuButtonPressed();
    }

    public void UpddateLocalGUI(bool enable)
    {
        yellowAI.sprite.gameObject.SetActive(enable);
        yellowAI.label.gameObject.SetActive(enable);
        blueAI.sprite.gameObject.SetActive(enable);
        blueAI.label.gameObject.SetActive(enable);
    }

    public void UpddateMultiplayerGUI(bool enable)
    {
        blueName.gameObject.SetActive(enable);
        yellowName.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Disconnects from Photon only in multiplayer with a live peer, resetting PhotonManager's
    /// state first. Then it stops the timer and shows the main menu.
    /// </summary>
    public void ChangeToMenuMode()
    {
        if (PhotonNetwork.networkingPeer.PeerState != ExitGames.Client.Photon.PeerStateValue.Disconnected
            && UIController.Instance.IsMultiplayer)
        {
            PhotonManager.Instance.currentState = PhotonManager.State.None;
            PhotonNetwork.Disconnect();
        }
        timer.StopCountdown();
        UIController.Instance.UpdateState(UIController.State.MainMenu);
        UIController.Instance.UpdateMenuButtons(true);
    }

    public void NetworkDisconnected()
    {
        UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.connectionLost,
            RestartMultiplayerGame,
            null,
            (buttonEvent) =>
            {
                if (buttonEvent == UIPopup.ButtonEvent.Menu)
                {
                    UIController.Instance.gameScreen.ChangeToMenuMode();
                }
            }, true, false, false);
        timer.StopCountdown();
    }

    public void RestartMultiplayerGame()
    {
        PhotonManager.Instance.RestartGame();
    }

    /// <summary>
    /// The popup appears only if nobody has won and the game screen is current. The timer stops in
    /// every case.
    /// </summary>
    public void OpponentDisconnected()
    {
        if (!GameField.Instance.hasWin && UIController.Instance.currentState == UIController.State.Game)
        {
            UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.opponentDisconected,
                RestartMultiplayerGame,
                null,
                (buttonEvent) =>
                {
                    if (buttonEvent == UIPopup.ButtonEvent.Menu)
                    {
                        UIController.Instance.gameScreen.ChangeToMenuMode();
                    }
                }, true, false, false);
        }
        timer.StopCountdown();
    }

    public void StartCountdown()
    {
        timer.StartCountdown(COUNTDDOWN_TIME);
    }

    /// <summary>
    /// Online games restart through PhotonManager and local games through UIController; the
    /// trailing popup flags differ between the two as well.
    /// </summary>
    public void TimeUp()
    {
        UIController.Instance.gameScreen.timer.StopCountdown();
        if (UIController.Instance.currentGameMode != GameMode.Local)
        {
            UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.timeUp,
                RestartMultiplayerGame,
                null,
                (buttonEvent) =>
                {
                    if (buttonEvent == UIPopup.ButtonEvent.Menu)
                    {
                        UIController.Instance.gameScreen.ChangeToMenuMode();
                    }
                }, true, false, false);
        }
        else
        {
            UIController.Instance.uiPopup.ShowFinishGameMessage(TextManager.timeUp,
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
    }
}
