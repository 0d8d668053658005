// The host's part, which the Unity player does on a phone: it loads the scene, runs the frames and
// turns commands into touches and keys. It holds no game logic.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Turns text commands into input, settings and server events for the running game. Each command
/// ends by running one or more frames through Frame so the game's scripts react before the next
/// command. Show then reads the outcome back from the scene's objects.
/// </summary>
public class Host
{
    /// <summary>
    /// The help command prints this text. Each command listed here needs a matching case in Run's
    /// switch.
    /// </summary>
    public const string Help = @"Commands, one a line:
  tap NAME               press and release the pointer on that object
  drag NAME TARGET       press on NAME, move to TARGET over half a second, release
  type NAME TEXT         the text of that input field, then submit
  key KEY                a key (Escape, Space) down for a frame, then up
  wait SECONDS           run the frames of that time
  set platform VALUE     LinuxPlayer or Android
  set net on|off         whether the internet is reachable
  set orientation VALUE  Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown
  seed N                 seed the random numbers
  show                   what the player sees, as text
  remote room NAME       a room with one waiting player NAME appears on the server
  remote join NAME       a remote player NAME joins the local player's room
  remote rpc METHOD ARG… the remote player sends an RPC
  remote leave           the remote player leaves
  remote drop            the connection to the server drops
  pause on|off           the app goes to the background or comes back
  add COMPONENT          a script of the game by class name, on a new object
  gui TEXT               click the OnGUI button with that text
  load                   load the scene again, as a scene change does
  quit                   end the run
";

    /// <summary>A fresh device: the engine, the server and the services start anew; settings come from the file.</summary>
    public Host(string prefsFile = null)
    {
        // A null file keeps the path already set in PlayerPrefs, so only a given file replaces it.
        PlayerPrefs.path = prefsFile ?? PlayerPrefs.path;
        // Engine, PhotonNetwork and FB are static, so building a new Host resets state that any
        // earlier Host was using. Play Games gets a new instance instead of a reset.
        Engine.Reset();
        PhotonNetwork.Reset();
        FB.Reset();
        PlayGamesPlatform.Instance = new PlayGamesPlatform();
    }

    /// <summary>
    /// The commands and Show look up objects of the scene, so Start must run before the first Run.
    /// </summary>
    public void Start()
    {
        Load();
    }

    /// <summary>Runs one command; false once the run is over.</summary>
    public bool Run(string line)
    {
        // Empty entries are dropped, so two spaces between words still give two words. A blank
        // line gives no words and falls into the empty case, which does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "": break;
                case "tap": Tap(words[1]); break;
                case "drag": Drag(words[1], words[2]); break;
                // type and gui take the rest of the line through Rest, so their text may contain
                // spaces. type's text starts after two words and gui's after one.
                case "type": Type(words[1], Rest(line, 2)); break;
                // Key names parse case-insensitively, so "key escape" gives KeyCode.Escape. An
                // unknown name throws ArgumentException, which is caught below.
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                // Invariant culture makes "0.5" parse the same under any system locale. A bad
                // number throws FormatException.
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "set": Set(words[1], words[2]); break;
                case "seed": UnityEngine.Random.InitState(int.Parse(words[1])); break;
                case "show": Console.Write(Show()); break;
                case "remote": Remote(words[1], words.Skip(2).ToArray()); break;
                // Any word other than "on" resumes the app.
                case "pause": Pause(words[1] == "on"); break;
                case "add": Add(words[1]); break;
                case "gui": Gui(Rest(line, 1)); break;
                case "load": Load(); break;
                // quit returns false at once, without checking whether the game asked to quit.
                case "quit": return false;
                case "help": Console.Write(Help); break;
                default: Console.WriteLine("Unknown command " + words[0] + ": help lists them."); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException
            || e is System.Reflection.TargetParameterCountException)
        {
            Console.WriteLine("Cannot run \"" + line.Trim() + "\": help lists the commands.");
        }
        // The result is also false once the game itself asks to quit, so the reading loop ends
        // without a quit command.
        return !Engine.quitRequested;
    }

    /// <summary>
    /// Press and release each take one frame at the object's world position. Scripts reading the
    /// pointer see it held on one frame and released on the next.
    /// </summary>
    public void Tap(string name)
    {
        GameObject target = Find(name);
        // Find has already printed the miss, so no frame runs.
        if (target == null)
        {
            return;
        }
        UnityEngine.Input.mousePosition = target.transform.position;
        UnityEngine.Input.pointerHeld = true;
        Frame();
        UnityEngine.Input.pointerHeld = false;
        Frame();
    }

    /// <summary>
    /// The drag presses at the start and then moves in thirty equal steps; i/30 reaches 1, so the
    /// last step lands exactly on the target. It then releases. That makes 32 frames, about half a
    /// second at the 60 frames a second that Wait counts.
    /// </summary>
    public void Drag(string name, string targetName)
    {
        GameObject from = Find(name), to = Find(targetName);
        if (from == null || to == null)
        {
            return;
        }
        Vector3 start = from.transform.position, end = to.transform.position;
        UnityEngine.Input.mousePosition = start;
        UnityEngine.Input.pointerHeld = true;
        Frame();
        for (int i = 1; i <= 30; i++)
        {
            UnityEngine.Input.mousePosition = Vector3.Lerp(start, end, i / 30f);
            Frame();
        }
        UnityEngine.Input.pointerHeld = false;
        Frame();
    }

    /// <summary>
    /// The value is set and submitted directly, with no focus or key events. The single frame
    /// afterwards lets scripts react to the submit.
    /// </summary>
    public void Type(string name, string text)
    {
        // Because of the ?. operator, an object with no UIInput and a missing object both end in
        // the same message.
        UIInput input = Find(name)?.GetComponent<UIInput>();
        if (input == null)
        {
            Console.WriteLine("No input field " + name + ".");
            return;
        }
        input.value = text;
        input.Submit();
        Frame();
    }

    public void Key(KeyCode key)
    {
        UnityEngine.Input.PressKey(key);
        Frame();
        UnityEngine.Input.ReleaseKey(key);
        Frame();
    }

    /// <summary>
    /// Frames are counted at 60 a second and rounded. "wait 0.5" runs 30 frames, "wait 0.01" rounds
    /// 0.6 up to 1, and zero or a negative time runs none.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// Each setting is followed by one frame, so scripts that poll platform, reachability or
    /// orientation see the change. An unknown setting name throws, and Run reports it.
    /// </summary>
    public void Set(string what, string value)
    {
        switch (what)
        {
            case "platform":
                Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value, true);
                break;
            case "net":
                // Any value other than "on" makes the network unreachable.
                Application.internetReachability = value == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "orientation":
                UnityEngine.Input.deviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), value, true);
                break;
            default:
                throw new ArgumentException(what);
        }
        Frame();
    }

    /// <summary>
    /// args holds the words after the subcommand. For rpc, the first word is the method name and
    /// the rest are string arguments. A missing name throws IndexOutOfRangeException, which Run
    /// reports.
    /// </summary>
    public void Remote(string what, string[] args)
    {
        switch (what)
        {
            case "room": PhotonServer.AddRoom(args[0]); break;
            case "join": PhotonServer.RemoteJoin(args[0]); break;
            case "rpc": PhotonServer.RemoteRpc(args[0], args.Skip(1).ToArray()); break;
            case "leave": PhotonServer.RemoteLeave(); break;
            case "drop": PhotonServer.Drop(); break;
            default: throw new ArgumentException(what);
        }
        Frame();
    }

    public void Pause(bool paused)
    {
        Engine.SendApplicationPause(paused);
        Frame();
    }

    /// <summary>A script of the game dropped into the running scene on an object of its own.</summary>
    public void Add(string component)
    {
        // Only types in the assembly holding UIController that derive from MonoBehaviour qualify.
        // GetType needs the full type name, so a class inside a namespace must be given with its
        // namespace.
        Type type = typeof(UIController).Assembly.GetType(component);
        if (type == null || !type.IsSubclassOf(typeof(MonoBehaviour)))
        {
            Console.WriteLine("No script " + component + ".");
            return;
        }
        // The type is known only at run time, so AddComponent<T> is reached through reflection.
        // The new object is named after the script.
        typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(new GameObject(component), null);
        Frame();
    }

    /// <summary>
    /// The texts to use here are the ones Show's gui line lists from GUILayout.drawn.
    /// </summary>
    public void Gui(string text)
    {
        GUILayout.Click(text);
        Frame();
    }

    /// <summary>Loads the scene and runs its first three seconds.</summary>
    public void Load()
    {
        // Scene.Build is passed as the builder. Wait(3) then runs 180 frames.
        Engine.LoadScene(Scene.Build);
        Wait(3);
    }

    /// <summary>What a player would see: screen, popup, tutorial, names, timer, switches, turn and board.</summary>
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        UIController ui = UIController.Instance;
        OrientationMGR layout = UnityEngine.Object.FindObjectOfType<OrientationMGR>();
        text.AppendLine("screen: " + (ui.currentState == UIController.State.Game ? "game" : "menu") + ", layout: "
            + (layout.portraitEnableObjects[0].activeSelf ? "portrait" : "landscape") + " (root height "
            + layout.currentUIRoot.minimumHeight + ", background " + layout.menuBackground.width + "x" + layout.menuBackground.height
            + ", logo at " + layout.logo.transform.localPosition.y + ")" + (ui.locker.gameObject.activeSelf ? ", input locked" : ""));
        // The menu line appears only in the MainMenu state.
        if (ui.currentState == UIController.State.MainMenu)
        {
            text.AppendLine("menu: " + Visible("Logo", "PlayLocal", "PlayOnline", "Mute", "Sound", "Facebook", "Twitter",
                "Leaderboard", "GameCenterButton") + ", name: " + ui.menuInputName.label.text);
        }
        InputNameWindow window = ui.inputNameWindow;
        // activeInHierarchy treats a window inside an inactive parent as hidden.
        if (window.popupObjects.activeInHierarchy)
        {
            text.AppendLine("name window: " + window.inputName.label.text + " " + Visible("NameClose"));
        }
        UIPopup popup = ui.uiPopup;
        if (popup.gameObject.activeInHierarchy)
        {
            UISprite frame = popup.loadingAnimation.GetComponent<UISprite>();
            // Newlines in the message are replaced so each section stays on one output line. The
            // loading frame is printed only while its sprite is enabled and the animation plays.
            text.AppendLine("popup: " + popup.messageLabel.text.Replace("\n", " ") + " " + Visible("OK", "Cancel", "Close",
                "PopupRestart", "PopupMenu", "FindGame") + (frame.enabled && popup.loadingAnimation.play ? ", loading " + frame.spriteName : ""));
        }
        Tutorial tutorial = Tutorial.Instance;
        if (tutorial.slides.Any(slide => slide.gameObject.activeInHierarchy))
        {
            // Empty labels are dropped, so " / " only separates real text.
            text.AppendLine("tutorial: " + string.Join(" / ", new[] { tutorial.label1, tutorial.label2, tutorial.label3 }
                .Select(label => label.text).Where(t => t != "")) + " " + Visible("Skip"));
        }
        if (ui.currentState == UIController.State.Game)
        {
            GameScreen game = ui.gameScreen;
            GameField field = GameField.Instance;
            if (game.yellowName.gameObject.activeSelf)
            {
                text.AppendLine("players: yellow " + game.yellowName.text + ", blue " + game.blueName.text);
            }
            // A switch value of true reads as AI off, and false reads as AI on.
            text.AppendLine("timer: " + game.timer.label.text + ", AI: yellow " + (game.yellowAI.value ? "off" : "on")
                + ", blue " + (game.blueAI.value ? "off" : "on") + ", turn: " + field.currentPlayer + ", " + field.currentGameStage);
            // Points are sorted top row first, then left to right, and grouped three at a time.
            // Rounding y to two decimals keeps small float differences from splitting a row. With
            // Scene's 3×3 board this prints three rows such as ". Y B".
            foreach (var row in field.stonePoints.OrderByDescending(p => Math.Round(p.transform.position.y, 2))
                .ThenBy(p => p.transform.position.x).Select((point, i) => new { point, i }).GroupBy(p => p.i / 3))
            {
                text.AppendLine("  " + string.Join(" ", row.Select(p => p.point.stone == null ? "." : p.point.stone.isBlue ? "B" : "Y")));
            }
        }
        if (GUILayout.drawn.Count > 0)
        {
            text.AppendLine("gui: " + string.Join(" ", GUILayout.drawn));
        }
        return text.ToString();
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so hidden buttons are left out of the bracketed
    /// list.
    /// </summary>
    private static string Visible(params string[] names)
    {
        return string.Join(" ", names.Where(name => GameObject.Find(name) != null).Select(name => "[" + name + "]"));
    }

    /// <summary>
    /// The miss is reported here, so callers only need to return on null.
    /// </summary>
    private static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            Console.WriteLine("Nothing named " + name + " is shown.");
        }
        return go;
    }

    /// <summary>
    /// The split yields at most skip+1 parts, so the last part keeps the rest of the line with its
    /// inner spaces. Rest("type NameInput Ann Lee", 2) gives "Ann Lee", and too few words give "".
    /// </summary>
    private static string Rest(string line, int skip)
    {
        string[] parts = line.Trim().Split(' ', skip + 1, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length > skip ? parts[skip] : "";
    }

    /// <summary>
    /// Once the game has requested quit, no more frames run, so later commands only change input
    /// state.
    /// </summary>
    private static void Frame()
    {
        if (!Engine.quitRequested)
        {
            Engine.Frame();
        }
    }
}
