/*
 * Shows and hides a name-entry popup with a scale animation. On show it grows from 0.6 to full
 * scale with an overshoot. On close it shrinks back, and then OnHide deactivates it, re-enables
 * the menu buttons and copies the entered text to the menu's name label.
 */
using UnityEngine;

public class InputNameWindow : MonoBehaviour
{
    public GameObject popupObjects;
    public UIInput inputName;
    public UIButton buttonClose;

    void Start()
    {
        buttonClose.pressSound = SoundEffectsTypes.ButtonClick;
    }

    public void OnButtonClosePressed()
    {
        AnimationHide();
    }

    public void Show()
    {
        AnimationShow();
    }

    private void AnimationShow()
    {
        popupObjects.SetActive(true);
        popupObjects.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        iTween.ScaleTo(popupObjects, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.3, "islocal", true,
            "easetype", iTween.EaseType.easeOutBack));
    }

    private void AnimationHide()
    {
        iTween.ScaleTo(popupObjects, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 0.6f), "time", 0.3, "islocal", true,
            "oncomplete", "OnHide", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeInBack));
    }

    /// <summary>
    /// iTween calls this by name through oncomplete on this object, so renaming it breaks the hide
    /// sequence.
    /// </summary>
    private void OnHide()
    {
        popupObjects.SetActive(false);
        UIController.Instance.UpdateMenuButtons(true);
        UIController.Instance.menuInputName.label.text = inputName.label.text;
    }
}
