/*
 * Describes one tutorial step: its three text lines, the screen it needs, timing flags, and the UI
 * objects it lifts above the overlay. State is kept in PlayerPrefs under a key built from the
 * GameObject name, so it survives restarts, and slides with the same name share one state. Awake
 * records the original depth, z position and scale of each object. ShowObjects raises the widgets
 * and targets, enables extra objects, pauses the timer, sets the field glow, wires onClickTarget
 * to the targets and starts their pulsing. HideObjects undoes each of these using the recorded
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialSlide : MonoBehaviour {

    public enum State {
        NotReady,
        Ready,
        Open,
        Complete
    };


    /// <summary>
    /// Seconds after which Tutorial advances on its own; 0 means the slide waits for NextSlide to
    /// be called.
    /// </summary>
    public float autoHideTime;

    public bool autoHideObjects;
    
    public GameObject[] targetButtons;
    public GameObject[] enableObjects;
    public UIWidget[] visibleObjects;

    /// <summary>
    /// These lists are filled in Awake. objectsStartZ holds the visibleObjects' z values first and
    /// then the targetButtons' z values, matching the combined index k used in ShowObjects and
    /// HideObjects. With 2 widgets and 3 targets, entries 0 and 1 are widgets, entries 2 to 4 are
    /// targets, and targetsStartScale uses k - 2.
    /// </summary>
    private List<int> visibleObjectsStartDepth = new List<int>();
    private List<Vector3> targetsStartScale = new List<Vector3>();
    private List<float> objectsStartZ = new List<float>();
    /// <summary>
    /// Added to each target's onClick or onSubmit in ShowObjects and removed in HideObjects, so the
    /// targets trigger it only while the slide is shown.
    /// </summary>
    public EventDelegate onClickTarget = new EventDelegate();

    private Color timerLabelStartColor;

    public string text1;
    public string text2;
    public string text3;
    public GameObject needScreen;
    public bool outOfTurnShow;
    public bool enableFieldGlow;
    public TutorialSlide[] connectedSlides;
    public float ScaleTargetsOffset;
    public bool uiPlayerPause;

    /// <summary>
    /// Widget k is given depth 21 + k, which keeps the widgets in their array order relative to one
    /// another.
    /// </summary>
    const int WIDJETS_START_DEPTH = 21;
    private bool startScale;

    /// <summary>
    /// Read from PlayerPrefs on every access. A missing key, or any text other than Ready, Open or
    /// Complete, gives NotReady. The setter stores the enum name, including "NotReady".
    /// </summary>
    public State state {
        get {
            string state = PlayerPrefs.GetString(string.Format("Tutorial_{0}_State", this.gameObject.name));
            switch (state) {
                case "Ready":
                    return State.Ready;
                case "Open":
                    return State.Open;
                case "Complete":
                    return State.Complete;
            }
            return State.NotReady;
        }
        set {
            PlayerPrefs.SetString(string.Format("Tutorial_{0}_State", this.gameObject.name), value.ToString());
        }
    }

    void Awake() {
        // An Open or Ready state left over from an earlier run is reset, so only Complete survives
        // a restart.
        if (state == State.Open || state == State.Ready) {
            state = State.NotReady;
        }
        for (var k = 0; k < (visibleObjects.Length + targetButtons.Length); k++) {
            if (k < visibleObjects.Length) {
                UIWidget obj = visibleObjects[k];
                visibleObjectsStartDepth.Add(obj.depth);
                objectsStartZ.Add(obj.gameObject.transform.localPosition.z);
            }
            else {
                GameObject obj = targetButtons[k - visibleObjects.Length];
                objectsStartZ.Add(obj.transform.localPosition.z);
                targetsStartScale.Add(obj.transform.localScale);
            }
        }
    }

    /// <summary>
    /// Grows each target by ScaleTargetsOffset on every axis over 0.4 s, then shrinks it back over
    /// 0.4 s, repeating while startScale is true. Example: a scale of (1,1,1) with offset 0.2
    /// pulses to (1.2,1.2,1.2).
    /// </summary>
    public IEnumerator ScaleTargetButtons() {
        while (startScale) {
            for (int i = 0; i < targetButtons.Length; i++) {
                GameObject go = targetButtons[i];
                TweenScale.Begin(go,
                    0.4f,
                    new Vector3(
                        targetsStartScale[i].x + ScaleTargetsOffset,
                        targetsStartScale[i].y + ScaleTargetsOffset,
                        targetsStartScale[i].z + ScaleTargetsOffset));
            }
            yield return new WaitForSeconds(0.4f);

            for (int i = 0; i < targetButtons.Length; i++) {
                GameObject go = targetButtons[i];
                TweenScale.Begin(go,
                    0.4f,
                    targetsStartScale[i]);
            }
            yield return new WaitForSeconds(0.4f);
        }
    }

    public void StopTargetScale() {
        // The loop was started by name, so the named stop ends it at once, and a restart within
        // its 0.8 s cycle runs one loop only.
        startScale = false;
        StopCoroutine("ScaleTargetButtons");
    }

    public void StartTargetScale() {
        startScale = true;
        // Started by name so the named StopCoroutine in StopTargetScale can end it.
        StartCoroutine("ScaleTargetButtons");
    }

    /// <summary>
    /// For each target, one component is used, checked in the order UIButton, UIImageButton,
    /// UIInput. A target that has none of these is skipped. isEnable false removes the delegate
    /// instead of adding it.
    /// </summary>
    public void UpdateTargetClickEvents(bool isEnable) {
        foreach (var go in targetButtons) {
            UIButton button = go.GetComponent<UIButton>();
            UIImageButton imgButton = go.GetComponent<UIImageButton>();
            UIInput input = go.GetComponent<UIInput>();
            if (button != null && isEnable) {
                button.onClick.Add(onClickTarget);
            } else if (button != null) {
                button.onClick.Remove(onClickTarget);
            } else if (imgButton != null && isEnable) {
                imgButton.onClick.Add(onClickTarget);
            } else if (imgButton != null) {
                imgButton.onClick.Remove(onClickTarget);
            } else if (input != null && isEnable) {
                input.onSubmit.Add(onClickTarget);
            } else if (input != null) {
                input.onSubmit.Remove(onClickTarget);
            }
        }
    }

    public void ShowObjects() {
        UpdateTargetClickEvents(true);
        for (int k = 0; k < (visibleObjects.Length + targetButtons.Length); k++) {
            if (k < visibleObjects.Length) {
                UIWidget obj = visibleObjects[k];
                // In NGUI a higher depth is drawn over a lower one, which places these widgets
                // above ones left at lower depths.
                obj.depth = WIDJETS_START_DEPTH + k;
                obj.gameObject.transform.localPosition = new Vector3(
                    obj.gameObject.transform.localPosition.x, 
                    obj.gameObject.transform.localPosition.y,
                    -160);
            }
            else {
                GameObject obj = targetButtons[k - visibleObjects.Length];
                obj.transform.localPosition = new Vector3(
                    obj.gameObject.transform.localPosition.x, 
                    obj.gameObject.transform.localPosition.y,
                    -160);
            }
        }
        foreach (GameObject go in enableObjects) {
            go.SetActive(true);
        }

        // The turn countdown is frozen while the slide is on screen; HideObjects resumes it.
        Tutorial.Instance.timer.CountdownPause();
        // Setting the property, not the field, makes UIController show or clear the path glow when
        // the value changes.
        UIController.Instance.enableFieldGlow = enableFieldGlow;
        StartTargetScale();
    }

    public void HideObjects() {
        StopTargetScale();
        for (int k = 0; k < (visibleObjects.Length + targetButtons.Length); k++) {
            if (k < visibleObjects.Length) {
                visibleObjects[k].depth = visibleObjectsStartDepth[k];
                visibleObjects[k].gameObject.transform.localPosition = new Vector3(
                    visibleObjects[k].gameObject.transform.localPosition.x,
                    visibleObjects[k].gameObject.transform.localPosition.y,
                    objectsStartZ[k]);
            }
            else {
                GameObject go = targetButtons[k - visibleObjects.Length];
                go.transform.localPosition = new Vector3(
                    go.transform.localPosition.x,
                    go.transform.localPosition.y,
                    objectsStartZ[k]);
                // Scale is reset to the value recorded in Awake, indexed without the widget count.
                go.transform.localScale = targetsStartScale[k - visibleObjects.Length];
            }
        }
        foreach (GameObject go in enableObjects)
        {
            go.SetActive(false);
        }
        Tutorial.Instance.timer.CountdownContinue();
        UpdateTargetClickEvents(false);
        // Glow is cleared only if this slide turned it on, so a slide that does not use glow
        // leaves the current setting alone.
        if (enableFieldGlow) UIController.Instance.enableFieldGlow = false;
    }

}
