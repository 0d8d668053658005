// The scene that the Unity project would hold: every script of src/ the game uses, on the objects
// it needs, with its public fields set and the buttons wired to the handlers that nothing in code
// calls. Positions are in UI pixels under a root scaled to 1/800 of a world unit.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds every object of the scene in code for Engine.LoadScene, which Host calls with Build.
/// Objects are made and wired in an order that some scripts rely on, noted where it matters.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // The Camera and UICamera share one object, set back 10 units on z from the root.
        GameObject cameraObject = Make("Camera", null, 0, 0, -10);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<UICamera>();
        GameObject root = Make("UI Root", null);
        // A scale of 1/800 turns UI pixels into world units, so a point 440 pixels off centre sits
        // 0.55 units away. Host.Tap puts the pointer at that world position.
        root.transform.localScale = new Vector3(1f / 800, 1f / 800, 1f / 800);
        UIRoot uiRoot = root.AddComponent<UIRoot>();

        // The tutorial first, so its slides are put away before other scripts ask for them.
        GameObject tutorialObject = Make("Tutorial", root.transform);
        Tutorial tutorial = tutorialObject.AddComponent<Tutorial>();
        tutorial.popupObjects = Make("TutorialPopup", tutorialObject.transform);
        // The negative z values here and on the popup (-130), locker (-100) and name window (-50)
        // order these overlays against each other.
        tutorial.fadeTexture = Widget<UITexture>("Fade", tutorial.popupObjects.transform, 0, 0, -90);
        tutorial.label1 = Widget<UILabel>("TutorialText1", tutorial.popupObjects.transform, 0, 300);
        tutorial.label2 = Widget<UILabel>("TutorialText2", tutorial.popupObjects.transform, 0, 250);
        tutorial.label3 = Widget<UILabel>("TutorialText3", tutorial.popupObjects.transform, 0, 200);
        tutorial.skipButton = Button("Skip", tutorial.popupObjects.transform, 350, 850, tutorial.OnSkipClick, -170);
        // Seven slides are made, matching the seven targets that Slides assigns by index.
        tutorial.slides = Enumerable.Range(0, 7)
            .Select(i => Make("TutorialSlide" + i, tutorialObject.transform).AddComponent<TutorialSlide>()).ToArray();

        GameObject menuObject = Make("MenuScreen", root.transform);
        MenuScreen menu = menuObject.AddComponent<MenuScreen>();
        UITexture menuBackground = Widget<UITexture>("MenuBackground", menuObject.transform, 0, 0, 10);
        // OrientationMGR turns these frames on per orientation. Show reads the portrait frame's
        // active state as the layout.
        GameObject portraitFrame = Widget<UITexture>("PortraitFrame", menuObject.transform, 0, 0, 5).gameObject;
        GameObject landscapeFrame = Widget<UITexture>("LandscapeFrame", menuObject.transform, 0, 0, 5).gameObject;
        menu.logo = Widget<UISprite>("Logo", menuObject.transform, 0, 500).gameObject;
        menu.playLocalButton = Button("PlayLocal", menuObject.transform, 0, 100, menu.OnPlayLocalButtonPressed);
        menu.playOnlineButton = Button("PlayOnline", menuObject.transform, 0, -100, menu.OnPlayOnlineButtonPressed);
        // The bare GameObjects are kept as well, because Slides and OrientationMGR.firstButton
        // take objects rather than buttons.
        menu.playLocalButtonGO = menu.playLocalButton.gameObject;
        menu.playOnlineButtonGO = menu.playOnlineButton.gameObject;
        // The field sits at its anchor's origin, so it appears at y -320 on the menu.
        menu.inputName = TextInput("NameField", Make("NameFieldAnchor", menuObject.transform, 0, -320).transform);
        // Mute and Sound share the spot (-360, -650). Show lists whichever of them are active.
        menu.muteButton = Button("Mute", menuObject.transform, -360, -650, menu.OnMutePressed, 0, 150);
        menu.enableSoundsButton = Button("Sound", menuObject.transform, -360, -650, menu.OnEnableSoundsPressed, 0, 150);
        menu.facebookButton = Button("Facebook", menuObject.transform, -180, -650, menu.OnFacebookPressed, 0, 150);
        // The bottom row holds five 150-pixel buttons 180 apart: Mute/Sound at -360, Facebook at
        // -180, Twitter at 0, Leaderboard at 180 and GameCenterButton at 360. The last two are
        // added with their managers further down.
        menu.twitterButton = Button("Twitter", menuObject.transform, 0, -650, menu.OnTwitterPressed, 0, 150);

        GameObject gameScreen = Make("GameScreen", root.transform);
        GameScreen game = gameScreen.AddComponent<GameScreen>();
        UITexture gameBackground = Widget<UITexture>("GameBackground", gameScreen.transform, 0, 0, 10);
        game.restartButton = Button("Restart", gameScreen.transform, -350, 750, game.OnRestartButtonPressed, 0, 200);
        game.menuButton = Button("Menu", gameScreen.transform, 350, 750, game.OnMenuButtonPressed, 0, 200);
        game.yellowName = Widget<UILabel>("YellowName", gameScreen.transform, -300, 580);
        game.blueName = Widget<UILabel>("BlueName", gameScreen.transform, 300, 580);
        GameObject timerObject = Make("Timer", gameScreen.transform, 0, 750);
        // The timer gets a 200×120 box and a UIButton so it can be tapped, for example as the
        // target of tutorial slide 6.
        Box(timerObject, 200, 120);
        timerObject.AddComponent<UIButton>();
        game.timer = timerObject.AddComponent<Timer>();
        game.timer.label = Widget<UILabel>("TimerLabel", timerObject.transform);
        game.timer.title = Widget<UILabel>("TimerTitle", timerObject.transform, 0, 60);
        // The tutorial is handed the same Timer component the game screen uses.
        tutorial.timer = game.timer;
        game.yellowAI = Switch("YellowAI", gameScreen.transform, -300);
        game.blueAI = Switch("BlueAI", gameScreen.transform, 300);
        game.yellowPlayer = Make("AI_Yellow", gameScreen.transform).AddComponent<ComputerPlayer>();
        // Each ComputerPlayer is told its side right after it is made.
        game.yellowPlayer.player = Player.Yellow;
        game.bluePlayer = Make("AI_Blue", gameScreen.transform).AddComponent<ComputerPlayer>();
        game.bluePlayer.player = Player.Blue;
        game.gameField = Make("GameField", gameScreen.transform);
        game.stones = Make("Stones", gameScreen.transform);
        // Board puts the points and paths under the game field and the stones under Stones.
        GameField field = Board(game.gameField, game.stones.transform);
        field.yellowTurnField = Widget<UITexture>("YellowTurn", gameScreen.transform, -300, 620);
        field.blueTurnField = Widget<UITexture>("BlueTurn", gameScreen.transform, 300, 620);

        GameObject popupObject = Make("Popup", root.transform, 0, 0, -130);
        UIPopup popup = popupObject.AddComponent<UIPopup>();
        // A 4000-pixel box covers the whole 1080×1920 or 1920×1080 layout.
        Box(popupObject, 4000, 4000);
        popup.messageLabel = Widget<UILabel>("Message", popupObject.transform, 0, 150);
        // OK, Cancel, PopupRestart and PopupMenu share two spots at y -200. UIPopup.Show activates
        // only the set that each kind of message needs.
        popup.okButton = Button("OK", popupObject.transform, -200, -200, popup.OnOkPressed, -5).gameObject;
        popup.cancelButton = Button("Cancel", popupObject.transform, 200, -200, popup.OnCancelPressed, -5).gameObject;
        popup.closeButton = Button("Close", popupObject.transform, 350, 350, popup.OnClosePressed, -5, 120).gameObject;
        // The restart button shares OnOkPressed, so it runs the onRestart callback that
        // ShowFinishGameMessage stores as onOk.
        popup.restartButton = Button("PopupRestart", popupObject.transform, -200, -200, popup.OnOkPressed, -5).gameObject;
        popup.menuButton = Button("PopupMenu", popupObject.transform, 200, -200, popup.OnMenuPressed, -5).gameObject;
        popup.findGameButton = Button("FindGame", popupObject.transform, 0, -380, popup.OnFindGamePressed, -5).gameObject;
        UISprite loading = Widget<UISprite>("Loading", popupObject.transform, 0, 0, -5);
        // The loading animation has eight frames named loading0 to loading7, shown 0.1 s each in a
        // loop, so one cycle is 0.8 s. Show prints the current frame's sprite name.
        popup.loadingAnimation = loading.gameObject.AddComponent<FrameAnimation>();
        popup.loadingAnimation.depth = 10;
        popup.loadingAnimation.frameTime = 0.1f;
        popup.loadingAnimation.loop = true;
        popup.loadingAnimation.framesAtlas = new UIAtlas();
        for (int i = 0; i < 8; i++)
        {
            popup.loadingAnimation.framesAtlas.spriteList.Add(new UISpriteData { name = "loading" + i });
        }
        // The popup starts inactive, and UIPopup.Show activates it.
        popupObject.SetActive(false);

        GameObject windowObject = Make("NameWindow", root.transform, 0, 0, -50);
        InputNameWindow window = windowObject.AddComponent<InputNameWindow>();
        window.popupObjects = Make("NameWindowPopup", windowObject.transform);
        Box(window.popupObjects, 4000, 4000);
        window.inputName = TextInput("NameInput", window.popupObjects.transform, -1);
        window.buttonClose = Button("NameClose", window.popupObjects.transform, 0, -200, window.OnButtonClosePressed, -1);
        // The name window starts hidden, like the popup.
        windowObject.SetActive(false);

        // A full-screen box at z -100 that starts inactive. UIController gets its BoxCollider as
        // locker, and Show reports "input locked" while this object is active.
        GameObject locker = Make("Locker", root.transform, 0, 0, -100);
        Box(locker, 4000, 4000);
        locker.SetActive(false);

        GameObject photonObject = Make("PhotonManager", root.transform);
        PhotonManager photon = photonObject.AddComponent<PhotonManager>();
        photonObject.AddComponent<PhotonView>();
        photon.onlinePlayer = Make("OnlinePlayer", root.transform).AddComponent<OnlinePlayer>();
        Make("InternetChecker", root.transform).AddComponent<InternetChecker>();
        PlayServicesManager playServices = Make("PlayServices", root.transform).AddComponent<PlayServicesManager>();
        // The leaderboard button belongs to PlayServicesManager but takes the x 180 slot of the
        // menu's bottom row.
        playServices.playButton = Button("Leaderboard", menuObject.transform, 180, -650, playServices.OnPlayBtnPressed, 0, 150);
        Make("FacebookManager", root.transform).AddComponent<FacebookManager>();
        GameCenter gameCenter = Make("GameCenter", root.transform).AddComponent<GameCenter>();
        gameCenter.gameCenterButton = Button("GameCenterButton", menuObject.transform, 360, -650, gameCenter.OnGameCenterPressed, 0, 150);

        // UIController is made after the screens, popup and name window it refers to, and is wired
        // to all of them at once.
        UIController controller = Make("UIController", root.transform).AddComponent<UIController>();
        controller.menuScreen = menu;
        controller.gameScreen = game;
        controller.uiPopup = popup;
        controller.inputNameWindow = window;
        controller.menuInputName = menu.inputName;
        controller.locker = locker.GetComponent<BoxCollider>();

        // Slides needs the menu's input field, the game's switches and the timer already in place.
        Slides(tutorial, menu, game);

        // The orientation manager is made last, after every object it moves or toggles exists.
        OrientationMGR orientation = Make("Orientation", root.transform).AddComponent<OrientationMGR>();
        orientation.currentUIRoot = uiRoot;
        orientation.menuBackground = menuBackground;
        orientation.gameBackground = gameBackground;
        orientation.menuPortraitSize = new Vector2(1080, 1920);
        orientation.menuLandscapeSize = new Vector2(1920, 1080);
        orientation.gamePortraitSize = new Vector2(1080, 1920);
        orientation.gameLandscapeSize = new Vector2(1920, 1080);
        orientation.landscapeEnableObjects = new[] { landscapeFrame };
        orientation.portraitEnableObjects = new[] { portraitFrame };
        // These three arrays run in parallel: index 0 is the field, 1 the stones and 2 the timer.
        // Landscape moves the board and stones 400 pixels left and the timer to (500, 300). The
        // portrait timer vector matches the timer's built position.
        orientation.rePosObjects = new[] { game.gameField, game.stones, timerObject };
        orientation.portraitRePosVectors = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 750, 0) };
        orientation.landscapeRePosVectors = new[] { new Vector3(-400, 0, 0), new Vector3(-400, 0, 0), new Vector3(500, 300, 0) };
        orientation.logo = menu.logo;
        orientation.firstButton = menu.playLocalButtonGO;
    }

    /// <summary>Nine points 440 pixels (0.55 units) apart, a path each way along every step of a line, six stones.</summary>
    private static GameField Board(GameObject board, Transform stones)
    {
        // Points are numbered 1 to 9, row by row from the top left.
        StonePoint[] points = Enumerable.Range(1, 9).Select(i => Point(i, board.transform)).ToArray();
        // The eight lines are three rows, three columns and two diagonals.
        int[][] lines = { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7, 8, 9 }, new[] { 1, 4, 7 },
            new[] { 2, 5, 8 }, new[] { 3, 6, 9 }, new[] { 1, 5, 9 }, new[] { 3, 5, 7 } };
        List<StonePath> paths = new List<StonePath>();
        foreach (int[] line in lines)
        {
            // Each line has two steps, such as 1-2 and 2-3, and each step gets a path both ways.
            // That gives 8 × 2 × 2 = 32 paths with no duplicates.
            for (int k = 0; k < 2; k++)
            {
                paths.Add(Path(points[line[k] - 1], points[line[k + 1] - 1], board.transform));
                paths.Add(Path(points[line[k + 1] - 1], points[line[k] - 1], board.transform));
            }
        }
        foreach (StonePoint point in points)
        {
            // A point's neighbours are the ends of the paths leaving it. Point 5 lies on four
            // lines and gets 8 neighbours; point 1 gets 2, 4 and 5, and point 2 gets 1, 3 and 5.
            point.connectedStonePoints = paths.Where(p => p.point1 == point).Select(p => p.point2).ToArray();
        }
        // Added after the points, so their Start has put their glow away before GameField's Start
        // readies it, transparent.
        GameField field = board.AddComponent<GameField>();
        field.stonePoints = points;
        field.allPathes = paths.ToArray();
        field.yellowWinPoints = new StonePoint[0];
        field.blueWinPoints = new StonePoint[0];
        // Three stones per side are made; Stone sets each stone's colour from its name.
        field.stones = new[] { "YellowStone1", "YellowStone2", "YellowStone3", "BlueStone1", "BlueStone2", "BlueStone3" }
            .Select(name => Stone(name, stones)).ToArray();
        return field;
    }

    private static StonePoint Point(int index, Transform board)
    {
        // The index maps to column (index-1)%3 and row (index-1)/3, centred and 440 pixels apart.
        // Index 1 gives (-440, 440), 5 gives (0, 0) and 9 gives (440, -440), so the first row is
        // the top one that Show prints first.
        GameObject go = Make("Point" + index, board, ((index - 1) % 3 - 1) * 440, (1 - (index - 1) / 3) * 440);
        Box(go, 200, 200);
        StonePoint point = go.AddComponent<StonePoint>();
        point.index = index;
        point.button = go.AddComponent<UIImageButton>();
        point.blueSprite = Widget<UISprite>(go.name + "BlueGlow", go.transform);
        point.yellowSprite = Widget<UISprite>(go.name + "YellowGlow", go.transform);
        point.blueStoneSprite = Widget<UISprite>(go.name + "BlueGhost", go.transform);
        point.yellowStoneSprite = Widget<UISprite>(go.name + "YellowGhost", go.transform);
        return point;
    }

    private static StonePath Path(StonePoint from, StonePoint to, Transform parent)
    {
        // A path sits midway between its points, so Path1_2 and Path2_1 both sit at (-220, 440).
        Vector3 middle = Vector3.Lerp(from.transform.localPosition, to.transform.localPosition, 0.5f);
        StonePath path = Make("Path" + from.index + "_" + to.index, parent, middle.x, middle.y).AddComponent<StonePath>();
        path.point1 = from;
        path.point2 = to;
        path.blueSprite = Widget<UISprite>(path.name + "Blue", path.transform);
        path.yellowSprite = Widget<UISprite>(path.name + "Yellow", path.transform);
        return path;
    }

    private static Stone Stone(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        Box(go, 200, 200);
        Stone stone = go.AddComponent<Stone>();
        // Only names starting with "Blue" make blue stones; all others are yellow.
        stone.isBlue = name.StartsWith("Blue");
        stone.button = go.AddComponent<UIImageButton>();
        // Stones start inactive.
        go.SetActive(false);
        return stone;
    }

    /// <summary>A knob sliding between two ends 120 pixels apart, the way each path goes, on a button.</summary>
    private static Switcher Switch(string name, Transform parent, float x)
    {
        GameObject go = Make(name, parent, x, -750);
        Box(go, 260, 120);
        Switcher switcher = go.AddComponent<Switcher>();
        switcher.button = go.AddComponent<UIButton>();
        // The knob starts on end A, at x -60.
        switcher.sprite = Widget<UISprite>(name + "Knob", go.transform, -60, 0, -1);
        switcher.label = Widget<UILabel>(name + "Label", go.transform, 0, 80);
        // These end points are not part of GameField.stonePoints, so Show's board never includes
        // them. They have no box and keep the default index.
        StonePoint end1 = Make(name + "_A", go.transform, -60, 0).AddComponent<StonePoint>();
        StonePoint end2 = Make(name + "_B", go.transform, 60, 0).AddComponent<StonePoint>();
        switcher.path1_2 = Make(name + "_AB", go.transform).AddComponent<StonePath>();
        switcher.path1_2.point1 = end1;
        switcher.path1_2.point2 = end2;
        switcher.path2_1 = Make(name + "_BA", go.transform).AddComponent<StonePath>();
        switcher.path2_1.point1 = end2;
        switcher.path2_1.point2 = end1;
        return switcher;
    }

    /// <summary>Slides 0-6 on the screens and targets their texts name; a tap on a target goes on.</summary>
    private static void Slides(Tutorial tutorial, MenuScreen menu, GameScreen game)
    {
        // targets[i] belongs to slide i, so this array and the seven slides must stay the same
        // length and order.
        GameObject[] targets = { menu.playLocalButtonGO, game.gameField, game.blueAI.gameObject, game.stones,
            menu.inputName.gameObject, menu.playOnlineButtonGO, game.timer.gameObject };
        for (int i = 0; i < 7; i++)
        {
            TutorialSlide slide = tutorial.slides[i];
            // Slides 0, 4 and 5 point at menu objects (PlayLocal, the name field and PlayOnline);
            // the rest are on the game screen.
            slide.needScreen = i == 0 || i == 4 || i == 5 ? menu.gameObject : game.gameObject;
            slide.targetButtons = new[] { targets[i] };
            slide.enableObjects = new GameObject[0];
            slide.visibleObjects = new UIWidget[0];
            slide.connectedSlides = new TutorialSlide[0];
            // Slides 1 and 3, on the field and the stones, get no scale offset; the others get
            // 0.1.
            slide.ScaleTargetsOffset = i == 1 || i == 3 ? 0 : 0.1f;
            // Only slide 3 turns on the field glow, and only slide 6, on the timer, has
            // outOfTurnShow set.
            slide.enableFieldGlow = i == 3;
            slide.outOfTurnShow = i == 6;
            slide.onClickTarget = new EventDelegate(tutorial.OnSlideTargetClick);
        }
    }

    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // The parent is set before localPosition, so x, y and z are taken in the parent's space,
        // which is in pixels under the root.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static T Widget<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : UIWidget
    {
        return Make(name, parent, x, y, z).AddComponent<T>();
    }

    private static void Box(GameObject go, float width, float height)
    {
        // The box has no depth. Its width and height are in UI pixels and scale with the root.
        go.AddComponent<BoxCollider>().size = new Vector3(width, height, 0);
    }

    /// <summary>
    /// Buttons are 120 pixels high and 400 wide unless a width is given. The click callback is
    /// added to the button's onClick list.
    /// </summary>
    private static UIButton Button(string name, Transform parent, float x, float y, EventDelegate.Callback onClick,
        float z = 0, float width = 400)
    {
        GameObject go = Make(name, parent, x, y, z);
        Box(go, width, 120);
        UIButton button = go.AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate(onClick));
        return button;
    }

    private static UIInput TextInput(string name, Transform parent, float z = 0)
    {
        GameObject go = Make(name, parent, 0, 0, z);
        Box(go, 500, 120);
        // The input gets a 500×120 box and a label on a child object named after it.
        UIInput input = go.AddComponent<UIInput>();
        input.label = Widget<UILabel>(name + "Label", go.transform);
        return input;
    }
}
