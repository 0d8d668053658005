/*
 * Runs the tutorial as an ordered array of slides. Each frame, Update looks at the slide at
 * currentSlideIndex. It shows that slide when it is Ready, its needScreen is the active screen and
 * the game is not multiplayer. It closes or steps past completed slides, or otherwise opens any
 * Ready slide marked outOfTurnShow. ShowSlide locks the UI, fills the three labels and shows the
 * overlay. HideSlide, reached through NextSlide or OnSkipClick, restores the UI, marks the slide
 * Complete and unlocks. Slide states are stored through TutorialSlide.state, so finished steps
 * stay finished between sessions, and other code moves the tutorial forward with SetReadySlide.
 */
using System.Collections;
using UnityEngine;

public class Tutorial : MonoBehaviour {

    public UIButton skipButton;
    public UILabel label1;
    public UILabel label2;
    public UILabel label3;
    public UITexture fadeTexture;
    public Timer timer;

    public GameObject popupObjects;

    private static Tutorial instance;
    /// <summary>
    /// currentSlideIndex is the position in the fixed sequence. openSlideIndex is the slide last
    /// passed to ShowSlide, and the two differ while an outOfTurnShow slide is open.
    /// </summary>
    private int currentSlideIndex;
    private int openSlideIndex;

    public TutorialSlide[] slides;
    public static Tutorial Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<Tutorial>();
            }
            return instance;
        }
    }

    public bool IsActiveSlide(int slideIndex) {
        return slides[slideIndex].gameObject.GetActive();
    }

    /// <summary>
    /// Returns true when no slide GameObject is active; it only reports this and hides nothing.
    /// </summary>
    public bool Hide() {
        foreach (var slide in slides) {
            if (slide.gameObject.GetActive()) return false;
        }
        return true;
    }

    void Start () {
        popupObjects.SetActive(false);
        DisableSlides();

        slides[0].text1 = TextManager.tutorialSlide0Text0;
        slides[0].text2 = TextManager.tutorialSlide0Text1;
        slides[0].text3 = TextManager.tutorialSlide0Text2;

        slides[1].text1 = TextManager.tutorialSlide1Text0;
        slides[1].text2 = TextManager.tutorialSlide1Text1;
        slides[1].text3 = TextManager.tutorialSlide1Text2;

        slides[2].text1 = TextManager.tutorialSlide2Text0;
        slides[2].text2 = TextManager.tutorialSlide2Text1;
        slides[2].text3 = TextManager.tutorialSlide2Text2;

        slides[3].text1 = TextManager.tutorialSlide3Text0;
        slides[3].text2 = TextManager.tutorialSlide3Text1;
        slides[3].text3 = TextManager.tutorialSlide3Text2;

        slides[4].text1 = TextManager.tutorialSlide4Text0;
        slides[4].text2 = TextManager.tutorialSlide4Text1;
        slides[4].text3 = TextManager.tutorialSlide4Text2;

        slides[5].text1 = TextManager.tutorialSlide5Text0;
        slides[5].text2 = TextManager.tutorialSlide5Text1;
        slides[5].text3 = TextManager.tutorialSlide5Text2;

        slides[6].text1 = TextManager.tutorialSlide6Text0;
        slides[6].text2 = TextManager.tutorialSlide6Text1;
        slides[6].text3 = TextManager.tutorialSlide6Text2;
    }

    void DisableSlides() {
        foreach (var slide in slides) {
            slide.gameObject.SetActive(false);
        }
    }

    public void OnSlideTargetClick() {
        NextSlide();
    }

    public void OnSkipClick() {
        StopCoroutine("AutoHideSlide");
        // With autoHideTime at 0, HideSlide always restores the slide's objects and removes the
        // overlay. This value change stays on the slide for the rest of the session.
        slides[openSlideIndex].autoHideTime = 0;
        HideSlide();
        // Every slide is stored as Complete, so the tutorial stays finished in later sessions.
        // Deactivating this object then stops Update from running.
        foreach (var slide in slides) {
            slide.state = TutorialSlide.State.Complete;
            slide.gameObject.SetActive(false);
        }
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the open slide when the current slide is Open, when the open slide is an out-of-turn
    /// one, or when the current slide is the last one. It then moves one step forward, unless this
    /// is the last slide, but only if the open slide is the current one or the current slide is
    /// already Complete. The new slide's uiPlayerPause is passed to the blue player. If the
    /// previous slide closes on a timer, a NotReady next slide becomes Ready, so timed slides run
    /// one after another. A slide after one with autoHideTime 0 waits for SetReadySlide.
    /// </summary>
    public void NextSlide() {
        StopCoroutine("AutoHideSlide");
        if (slides[currentSlideIndex].state == TutorialSlide.State.Open 
            || slides[openSlideIndex].outOfTurnShow
            || (slides.Length == currentSlideIndex + 1)) {
            HideSlide();
            
        }
        if (slides.Length > currentSlideIndex + 1) {
            if (openSlideIndex == currentSlideIndex || slides[currentSlideIndex].state == TutorialSlide.State.Complete) {
                currentSlideIndex++;
                UIController.Instance.gameScreen.bluePlayer.pause = slides[currentSlideIndex].uiPlayerPause;
                if (slides[currentSlideIndex - 1].autoHideTime != 0 && slides[currentSlideIndex].state == TutorialSlide.State.NotReady) {
                    slides[currentSlideIndex].state = TutorialSlide.State.Ready;
                }
            }
        }
    }

    /// <summary>
    /// Only NotReady is promoted, so calling this for an Open or Complete slide does nothing.
    /// </summary>
    public void SetReadySlide(int indexSlide) {
        if (slides[indexSlide].state == TutorialSlide.State.NotReady) {
            slides[indexSlide].state = TutorialSlide.State.Ready;
        }
    }

    /// <summary>
    /// The slide's objects are restored only when it has no auto-hide time or has autoHideObjects
    /// set. The overlay and popup are removed only when autoHideObjects is false. For example, a
    /// slide with autoHideTime 3 and autoHideObjects false keeps its raised objects, its overlay
    /// and the paused timer after this runs. Either way the slides are disabled, the slide is
    /// marked Complete and the input lock is released.
    /// </summary>
    void HideSlide(bool fadeOut = true) {
        if (slides[openSlideIndex].autoHideTime == 0 || slides[openSlideIndex].autoHideObjects) {
            slides[openSlideIndex].HideObjects();
            if (!slides[openSlideIndex].autoHideObjects && fadeOut)
            {
                popupObjects.SetActive(false);
                fadeTexture.gameObject.SetActive(false);
            }
                
        }
        DisableSlides();

        slides[openSlideIndex].state = TutorialSlide.State.Complete;
        UIController.Instance.UpdateLock(false);
    }

    public void ShowSlide(int indexSlide) {
        UIController.Instance.UpdateLock(true);
        // openSlideIndex is set before the state check, so it moves even when the slide turns out
        // not to be Ready.
        openSlideIndex = indexSlide;
        if (slides[indexSlide].state == TutorialSlide.State.Ready) {
            slides[indexSlide].gameObject.SetActive(true);
            label1.text = slides[indexSlide].text1;
            label2.text = slides[indexSlide].text2;
            label3.text = slides[indexSlide].text3;
            fadeTexture.gameObject.SetActive(true);
            slides[indexSlide].ShowObjects();
            popupObjects.SetActive(true);
            slides[indexSlide].state = TutorialSlide.State.Open;

            if (slides[indexSlide].autoHideTime != 0) StartCoroutine(AutoHideSlide());
            return;

        } else if (slides[indexSlide].state == TutorialSlide.State.Complete && slides[indexSlide].outOfTurnShow == false) {
            // A completed in-sequence slide is not shown again; the tutorial advances past it
            // instead.
            NextSlide();
        } 
        return;
    }
    public IEnumerator AutoHideSlide() {
        // Remembers which slide started the wait, so a timer that runs out after another slide has
        // opened does not advance past the new one.
        int waitSlideIndex = openSlideIndex;
        yield return new WaitForSeconds(slides[openSlideIndex].autoHideTime);
        if (waitSlideIndex == openSlideIndex)
            NextSlide();
    }

    /// <summary>
    /// The checks run in priority order, at most one action per frame. Once ShowSlide sets a slide
    /// to Open, the first test no longer matches, so the slide is not shown again. Example with 7
    /// slides: at index 6 and Complete, 7 &gt;= 8 is false, so the out-of-turn scan runs instead of
    /// stepping past the end.
    /// </summary>
    void Update() {
        if (slides[currentSlideIndex].state == TutorialSlide.State.Ready && slides[currentSlideIndex].needScreen == UIController.Instance.currentStateScreen && !UIController.Instance.IsMultiplayer)
            ShowSlide(currentSlideIndex);

        else if (slides[currentSlideIndex].state == TutorialSlide.State.Complete && slides[currentSlideIndex].gameObject.activeInHierarchy) NextSlide();

        else if (slides[currentSlideIndex].state == TutorialSlide.State.Complete && slides.Length >= currentSlideIndex + 2) currentSlideIndex++;

        else {
            for (int i = 0; i < slides.Length; i++) {
                TutorialSlide slide = slides[i];
                if (slide.state == TutorialSlide.State.Ready && slide.outOfTurnShow) {
                    ShowSlide(i);
                    break;
                }
            }
        }
        
    }
}
