using System;
using UnityEngine;

/// <summary>
/// The one popup every message goes through. Each Show… opens it with the message and the buttons
/// that kind of message needs; each button's handler runs its callback, then onButton with its
/// ButtonEvent.
/// </summary>
public class UIPopup : MonoBehaviour
{
    public enum ButtonEvent
    {
        OK,
        Cancel,
        Close,
        Menu
    }

    public UILabel messageLabel;

    public GameObject okButton;
    public GameObject cancelButton;
    public GameObject closeButton;
    public GameObject restartButton;
    public GameObject menuButton;
    public GameObject findGameButton;

    public FrameAnimation loadingAnimation;

    private Action onOk;
    private Action onCancel;
    private Action onMenu;
    private Action<ButtonEvent> onButton;
    /// <summary>
    /// False where the OK or restart action opens the next popup itself, so the popup stays.
    /// Cancel, Close and Menu always hide it.
    /// </summary>
    private bool hideOnButton;

    /// <summary>
    /// animated is true in every call and changes nothing.
    /// </summary>
    public void ShowConfirmationMessage(string message, Action onOk, Action onCancel, Action<ButtonEvent> onButton,
        bool animated, bool hideOnButton)
    {
        Show(message, onOk, onCancel, null, onButton, hideOnButton, okButton, cancelButton, closeButton);
    }

    /// <summary>
    /// withFindGame adds the button that goes back through the menu to a new online search.
    /// </summary>
    public void ShowFinishGameMessage(string message, Action onRestart, Action onMenu, Action<ButtonEvent> onButton,
        bool animated, bool hideOnButton = false, bool withFindGame = false)
    {
        Show(message, onRestart, null, onMenu, onButton, hideOnButton, restartButton, menuButton,
            withFindGame ? findGameButton : null);
    }

    public void ShowLoadingMessage(string message, Action onClose, Action<ButtonEvent> onButton, bool showAnimation)
    {
        Show(message, null, onClose, null, onButton, true, closeButton);
        SetAnimation(showAnimation);
    }

    public void UpdateMessage(string text)
    {
        messageLabel.text = text;
    }

    public void SetAnimation(bool play)
    {
        loadingAnimation.play = play;
    }

    public void HidePopup(Action<ButtonEvent> onHidden = null)
    {
        gameObject.SetActive(false);
        if (onHidden != null)
        {
            onHidden(ButtonEvent.Close);
        }
    }

    /// <summary>
    /// The OK button of a confirmation and the restart button of a finished game.
    /// </summary>
    public void OnOkPressed()
    {
        Press(onOk, ButtonEvent.OK, hideOnButton);
    }

    public void OnCancelPressed()
    {
        Press(onCancel, ButtonEvent.Cancel, true);
    }

    public void OnClosePressed()
    {
        Press(onCancel, ButtonEvent.Close, true);
    }

    public void OnMenuPressed()
    {
        Press(onMenu, ButtonEvent.Menu, true);
    }

    public void OnFindGamePressed()
    {
        HidePopup();
        UIController.Instance.StartCoroutine(UIController.Instance.FindGame());
    }

    private void Show(string message, Action onOk, Action onCancel, Action onMenu, Action<ButtonEvent> onButton,
        bool hideOnButton, params GameObject[] buttons)
    {
        this.onOk = onOk;
        this.onCancel = onCancel;
        this.onMenu = onMenu;
        this.onButton = onButton;
        this.hideOnButton = hideOnButton;
        gameObject.SetActive(true);
        messageLabel.text = message;
        foreach (GameObject button in new[] { okButton, cancelButton, closeButton, restartButton, menuButton, findGameButton })
        {
            button.SetActive(Array.IndexOf(buttons, button) >= 0);
        }
        SetAnimation(false);
    }

    /// <summary>
    /// onButton is taken first, since the callback may open the next popup with its own.
    /// </summary>
    private void Press(Action callback, ButtonEvent buttonEvent, bool hide)
    {
        Action<ButtonEvent> handler = onButton;
        if (callback != null)
        {
            callback();
        }
        if (handler != null)
        {
            handler(buttonEvent);
        }
        if (hide)
        {
            HidePopup();
        }
    }
}
