/*
 * Counts a turn down in seconds every frame, shows the time as m:ss in label, and when it runs out
 * hands control to the game screen or to an end-of-game popup, depending on game mode and whose
 * turn it is. StartCountdown sets the time and clears any pause. Tutorial slides call
 * CountdownPause and CountdownContinue while they are on screen. Disabling the component stops the
 * count.
 */
using System;
using UnityEngine;

public class Timer : MonoBehaviour {

    public UILabel label;
    public UILabel title;
    public bool startCountdown;
    private bool pause;
    private float countdownTime;

    public void StartCountdown(float newTime) {
        countdownTime = newTime;
        startCountdown = true;
        CountdownContinue();
    }

    public void StopCountdown() {
        startCountdown = false;
    }

    void Update() {
        if (startCountdown && !pause) {
            // This stop and the end-of-frame check work as a pair. The check fires once, in the
            // frame where the subtraction first takes the value to 0.1 or below, because
            // startCountdown is still true then. The next frame this line clears startCountdown. A
            // start value of 0.1 or less stops here without firing.
            if (countdownTime <= 0.1f) StopCountdown();
            countdownTime -= Time.deltaTime;
            // Example: 75.4 s gives Minutes 1 and Seconds 15, shown as "1:15"; 9.7 s gives Seconds
            // 9, and the padded format shows "0:09".
            TimeSpan t = TimeSpan.FromSeconds( countdownTime );
            string format = "{0}:{1}";
            
            // Seconds is only the seconds component, so this also matches 1:10. SetReadySlide
            // changes only a NotReady slide, so repeating the call on each frame of that second
            // changes nothing more.
            if (t.Seconds == 10 && UIController.Instance.currentGameMode == GameMode.Local && Tutorial.Instance.slides[6].state != TutorialSlide.State.Complete)
            {
                if (UIController.Instance.uiPopup.gameObject.activeInHierarchy) UIController.Instance.uiPopup.HidePopup();
                Tutorial.Instance.SetReadySlide(6);
            }
            if (t.Seconds < 10) format = "{0}:0{1}";
            label.text = string.Format(format, t.Minutes, t.Seconds);
        }
        if (startCountdown && countdownTime <= 0.1f) {
            // In local mode the second test is short-circuited, so PhotonManager is read only in
            // multiplayer.
            if (UIController.Instance.currentGameMode == GameMode.Local ||
                GameField.Instance.currentPlayer != PhotonManager.Instance.onlinePlayer.player) {
                UIController.Instance.gameScreen.TimeUp();
            }
            else if (UIController.Instance.currentGameMode == GameMode.Multiplayer && 
                GameField.Instance.currentPlayer == PhotonManager.Instance.onlinePlayer.player) {
                UIController.Instance.uiPopup.ShowFinishGameMessage(
                    TextManager.opponentTimeUp,
                    () => UIController.Instance.gameScreen.RestartMultiplayerGame(), 
                    null,
                    (ButtonEvent) => {
                        // Only the Menu button is handled here; any other button event is ignored
                        // by this callback.
                        if (ButtonEvent == UIPopup.ButtonEvent.Menu) {
                            UIController.Instance.gameScreen.ChangeToMenuMode();
                        }
                    }, 
                    true);
            }

        }
    }

    public void CountdownPause() {
        pause = true;
    }

    public void CountdownContinue() {
        pause = false;
    }

    void OnDisable() {
        StopCountdown();
    }
}
