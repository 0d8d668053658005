/*
 * Central UI singleton. It switches between the menu and game screens, tracks the game mode,
 * toggles the input-blocking collider used by the tutorial, drives the field path glow through a
 * property, and rebuilds the bottom banner ad after each screen change. Start hides both screens,
 * opens the menu, plays the main music, and shows the name input window once, remembered through a
 * PlayerPrefs flag.
 */
using System.Collections;
using UnityEngine;

public class UIController : MonoBehaviour {

    /// <summary>
    /// Writing this field directly skips the glow updates done by the enableFieldGlow property.
    /// </summary>
    public bool _enableFieldGlow;
    public GameMode currentGameMode;

    public UIInput menuInputName;
    public InputNameWindow inputNameWindow;

    /// <summary>
    /// The setter acts only on a change of value. false to true clears the glow and then shows the
    /// current player's possible paths. true to false clears the glow. Setting the same value again
    /// does nothing.
    /// </summary>
    public bool enableFieldGlow {
        get { return _enableFieldGlow; }
        set { 
            bool oldValue = _enableFieldGlow;
            _enableFieldGlow = value;
            if (_enableFieldGlow == true && oldValue == false) {
                GameField.Instance.DisablePathsGlow();
                GameField.Instance.ShowPlayerPossiblePaths();
            } else if (oldValue == true && _enableFieldGlow == false) {
                GameField.Instance.DisablePathsGlow();
            }
        }
    }

    public bool IsMultiplayer {
        get {
            return currentGameMode == GameMode.Multiplayer;
        }
    }

    /// <summary>
    /// Its GameObject is turned on by UpdateLock(true) when a tutorial slide opens and off again
    /// when the slide is hidden.
    /// </summary>
    public BoxCollider locker;

    public bool startGame;
    
    private static UIController instance;
    public UIPopup uiPopup;
    public GameObject currentStateScreen;
    public State currentState;

    public MenuScreen menuScreen;
    public GameScreen gameScreen;

    public enum State {
        MainMenu,
        Game
    }

    public GoogleMobileAds.Api.BannerView bannerView;

    public static UIController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<UIController>();
            }
            return instance;
        }
    }

    public void UpdateLock(bool value) {
        locker.gameObject.SetActive(value);
    }

    void Start() {
        UpdateBanner();
        menuScreen.gameObject.SetActive(false);
        gameScreen.gameObject.SetActive(false);
        UpdateState(State.MainMenu);
        SoundEffectsController.Instance.PlayMusic(MusicTypes.Main);
        // GetInt returns 0 for a missing key, so on first launch the name window is shown and the
        // flag is set to 1. On later launches the menu buttons are enabled directly.
        int flag = PlayerPrefs.GetInt("inputNameShow");
        if (flag == 0)
        {
            inputNameWindow.gameObject.SetActive(true);
            inputNameWindow.Show();
            PlayerPrefs.SetInt("inputNameShow", 1);
        }
        else
        {
            UpdateMenuButtons(true);
        }
    }

    /// <summary>
    /// Returns to menu mode, waits one second, then runs menuScreen.PressOnline and waits until
    /// that coroutine finishes.
    /// </summary>
    public IEnumerator FindGame() {
        Instance.gameScreen.ChangeToMenuMode();
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(menuScreen.PressOnline());
    }

    /// <summary>
    /// Any existing banner is hidden and destroyed before the internet check. SetBanner is the
    /// callback that builds a new one.
    /// </summary>
    public void UpdateBanner()
    {
        if(bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
        }

        InternetChecker.Instance.CheckInternet(SetBanner);
    }

    private void SetBanner()
    {
        // During a game no new banner is created, so a change to the game screen leaves no banner
        // showing.
        if (currentState == State.Game) return;
        string adUnitId = "YOUR_AD_UNIT_ID";
        bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    public void UpdatePlayersNames(string nameYellow, string nameBlue) {
        gameScreen.yellowName.text = nameYellow;
        gameScreen.blueName.text = nameBlue;
    }

    public void UpdateGameMode(GameMode newGameMode) {
        // For Local, the local GUI is set up and the AI is updated; for Multiplayer, the AI is
        // disabled. Any other mode is only stored.
        currentGameMode = newGameMode;
        if (newGameMode == GameMode.Local) {
            gameScreen.UpddateLocalGUI(true);
            gameScreen.UpddateMultiplayerGUI(false);
            Instance.gameScreen.UpdateAI();
        }       
        else if (newGameMode == GameMode.Multiplayer) {
            gameScreen.UpddateLocalGUI(false);
            gameScreen.UpddateMultiplayerGUI(true);
            Instance.gameScreen.DisableAI();
        }
        
    }

    public void RestartGame() {
        gameScreen.RestartGame();
    }

    public void MirroringGameField(bool value) {
        gameScreen.MirroringGameField(value);
    }

    public void UpdateMenuButtons(bool enable) {

        if (menuScreen.gameObject.GetActive())
            menuScreen.UpdateActiveButtons(enable);
    }

    public void UpdateState(State newState) {
        // Asking for the screen that is already current returns early, so the banner is not
        // rebuilt. On the first call from Start, currentStateScreen is null and the switch goes
        // ahead.
        if (newState == State.MainMenu && currentStateScreen == menuScreen.gameObject) return;
        if (newState == State.Game && currentStateScreen == gameScreen.gameObject) return;
            if(currentStateScreen != null && currentStateScreen.GetActive()) {
                currentStateScreen.gameObject.SetActive(false);
            }
            currentState = newState;
            switch (newState) {
            case State.MainMenu:
                currentStateScreen = menuScreen.gameObject;
                // Returning to the main menu resets the mode to None, so IsMultiplayer reads false
                // until a new mode is set.
                currentGameMode = GameMode.None;
                break;
            case State.Game:
                currentStateScreen = gameScreen.gameObject;
                break;
        }
        if (!currentStateScreen.GetActive()) {
            currentStateScreen.SetActive(true);
        }
        UpdateBanner();
    }

}
