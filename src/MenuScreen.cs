/*
 * Drives the main menu. The logo, both play buttons and the name field start hidden, and the show
 * and hide coroutines bring them in or out by chaining one-shot scale and move tweens while the UI
 * is locked. Playing locally hides the menu and then switches the shared UI controller into a
 * local game. Playing online hides it and hands over to PhotonManager's matchmaking. The mute
 * choice is kept in the "Mute" preference and restored at start, and on Android the back key hides
 * the menu and asks before quitting.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen : MonoBehaviour
{
	public GameObject logo;
	public UIButton playLocalButton;
	public UIButton playOnlineButton;
	public UIButton muteButton;
	public UIButton enableSoundsButton;
	public UIButton facebookButton;
	public UIButton twitterButton;

	public GameObject playOnlineButtonGO;
	public GameObject playLocalButtonGO;
	public UIInput inputName;
	/// <summary>
	/// Offscreen spot for the name field: AnimationHide tweens it back to this y, and AnimationShow
	/// tweens it to y = 0.
	/// </summary>
	private Vector3 inputNameHidePos=new Vector3(0,400,0);
	/// <summary>
	/// Set only while PressExit runs the hide animation, so Update ignores further back presses
	/// during those 1.8 s.
	/// </summary>
	private bool exitAsked;

	void Start ()
	{
		playLocalButton.pressSound = SoundEffectsTypes.ButtonClick;
		playOnlineButton.pressSound = SoundEffectsTypes.ButtonClick;
		muteButton.pressSound = SoundEffectsTypes.ButtonClick;
		enableSoundsButton.pressSound = SoundEffectsTypes.ButtonClick;
		facebookButton.pressSound = SoundEffectsTypes.ButtonClick;
		twitterButton.pressSound = SoundEffectsTypes.ButtonClick;

		// These handlers get press-down (true) and release (false) and only drive tutorial hints;
		// starting a game goes through the OnPlay...Pressed methods.
		playLocalButton.onPress+=OnLocalButtonPress;
		playOnlineButton.onPress+=OnOnlineButtonPress;

		// Everything starts inactive; ScaleUpGO reactivates each object when
		// UpdateActiveButtons(true) runs AnimationShow.
		playOnlineButtonGO.SetActive(false);
		playLocalButtonGO.SetActive(false);
		logo.SetActive(false);
		inputName.gameObject.transform.localPosition = inputNameHidePos;
		enableSoundsButton.gameObject.SetActive(false);

		// GetInt returns 0 for a missing key, so a first run takes the OnEnableSoundsPressed
		// branch; either branch also writes the key back.
		UpdateSounds();
	}

	public void OnLocalButtonPress(bool isPressed)
	{
		// While tutorial slide 0 is the active one, its target scaling stops while the button is
		// held and starts again on release; with any other slide this does nothing.
		if (isPressed && Tutorial.Instance.IsActiveSlide(0))
		{
			Tutorial.Instance.slides[0].StopTargetScale();
		}
			
		else if(!isPressed && Tutorial.Instance.IsActiveSlide(0))
		{
			Tutorial.Instance.slides[0].StartTargetScale();
		}
	}

	/// <summary>
	/// Same pattern as the local button, for tutorial slide 5, whose target is this button.
	/// </summary>
	public void OnOnlineButtonPress(bool isPressed)
	{
		if (isPressed && Tutorial.Instance.IsActiveSlide(5))
		{
			Tutorial.Instance.slides[5].StopTargetScale();
		}
		else if(!isPressed && Tutorial.Instance.IsActiveSlide(5))
		{
			Tutorial.Instance.slides[5].StartTargetScale();
		}
	}

	public void OnPlayLocalButtonPressed()
	{
		GA.API.Design.NewEvent("PlayLocal");
		StartCoroutine(PressLocal());
	}

	public void OnPlayOnlineButtonPressed()
	{
		GA.API.Design.NewEvent("PlayOnline");
		// Locked before the coroutine starts; AnimationHide ends by unlocking, and FindGame
		// unlocks as well.
		UIController.Instance.UpdateLock(true);
		StartCoroutine(PressOnline());
	}

	public void OnMutePressed()
	{
		enableSoundsButton.gameObject.SetActive(true);
		muteButton.gameObject.SetActive(false);

		SoundEffectsController.Instance.DisableMusic();
		SoundEffectsController.Instance.DisableEffects();

		// Stored as 1 so that UpdateSounds restores the muted state on the next start.
		PlayerPrefs.SetInt("Mute",1);
	}

	public void OnEnableSoundsPressed()
	{
		enableSoundsButton.gameObject.SetActive(false);
		muteButton.gameObject.SetActive(true);

		SoundEffectsController.Instance.EnableMusic();
		SoundEffectsController.Instance.EnableEffects();

		PlayerPrefs.SetInt("Mute", 0);
	}

	private void UpdateSounds()
	{
		int isMute = PlayerPrefs.GetInt("Mute");
		if (isMute == 0)
		{
			OnEnableSoundsPressed();
		}
		else
		{
			OnMutePressed();
		}
	}

	public void OnFacebookPressed()
	{
		FacebookManager.Instance.FacebookBtnPressed();
	}

	public void OnTwitterPressed()
	{
		Application.OpenURL("https://twitter.com/quanetor");
	}

	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// The back key is ignored while a popup is open or the menu hides for the exit popup, so
			// the popup keeps it and no second exit dialog stacks up.
			if(!UIController.Instance.uiPopup.gameObject.GetActive() && !exitAsked)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					StartCoroutine(PressExit());
				}
			}
		}
	}

	public IEnumerator PressExit()
	{
		exitAsked = true;
		// The flag covers only the hide. Once the popup is open, the popup-active check in Update
		// blocks the back key instead.
		yield return StartCoroutine(AnimationHide());
		exitAsked = false;
		UIController.Instance.uiPopup.ShowConfirmationMessage(TextManager.exitGame, null, null, (buttonEvent) =>
		{
			if (buttonEvent == UIPopup.ButtonEvent.OK)
			{
				Application.Quit();
			}
			else if(buttonEvent == UIPopup.ButtonEvent.Cancel || buttonEvent == UIPopup.ButtonEvent.Close)
			{
				// Cancel or closing the popup brings the menu back; OK quits, and any other button
				// event leaves the menu hidden.
				UIController.Instance.UpdateMenuButtons(true);
			}
		}, true, true);
	}

	/// <summary>
	/// True brings the menu in and false takes it out. Each call starts its own coroutine, so calls
	/// made close together run their tweens at the same time.
	/// </summary>
	public void UpdateActiveButtons(bool value)
	{
		if (value)
		{
			StartCoroutine(AnimationShow());
		}
		else
		{
			StartCoroutine(AnimationHide());
		}
	}

	public IEnumerator PressOnline()
	{
		yield return StartCoroutine(AnimationHide());
		// Matchmaking starts only after the menu has fully left the screen.
		PhotonManager.Instance.FindGame();
	}

	IEnumerator PressLocal()
	{
		UIController.Instance.UpdateLock(true);
		yield return StartCoroutine(AnimationHide());
		// Mode, state and restart run after the hide and behind the lock, and the lock is released
		// only once startGame is set.
		UIController.Instance.UpdateGameMode(GameMode.Local);
		UIController.Instance.UpdateState(UIController.State.Game);
		UIController.Instance.RestartGame();
		Tutorial.Instance.SetReadySlide(1);
		UIController.Instance.startGame = true;
		UIController.Instance.UpdateLock(false);
	}

	IEnumerator AnimationShow()
	{
		UIController.Instance.UpdateLock(true);
		// Timing is a 0.1 s delay, then three 0.3 s scale-ups in turn, then a 1 s wait covering
		// the name field's 1 s slide to y = 0, so the lock lasts about 2 s.
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(ScaleUpGO(logo));
		yield return StartCoroutine(ScaleUpGO(playLocalButtonGO));
		yield return StartCoroutine(ScaleUpGO(playOnlineButtonGO));
		iTween.MoveTo(inputName.gameObject, iTween.Hash("y", 0, "time", 1, "transition", "easeInExpo", "islocal", true));
		yield return new WaitForSeconds(1f);
		UIController.Instance.UpdateLock(false);
		Tutorial.Instance.SetReadySlide(0);
		// Slide 0 is readied every time. Slide 4 follows once a game has started and slide 0 is
		// complete, and slide 5, the online button's hint, follows once slide 4 is complete. For
		// example, after the first local game with slide 0 done, slide 4 is readied; from then on,
		// each show readies slide 5.
		if ((UIController.Instance.startGame && Tutorial.Instance.slides[0].state == TutorialSlide.State.Complete) ||
			Tutorial.Instance.slides[4].state == TutorialSlide.State.Complete)
		{
			if (Tutorial.Instance.slides[4].state != TutorialSlide.State.Complete)
			{
				Tutorial.Instance.SetReadySlide(4);
			}
			if (Tutorial.Instance.slides[4].state == TutorialSlide.State.Complete)
			{
				Tutorial.Instance.SetReadySlide(5);
			}
		}
	}

	IEnumerator AnimationHide()
	{
		UIController.Instance.UpdateLock(true);
		// The field's slide takes 1.3 s. The 0.4 s wait, three 0.3 s shrinks (reverse of the show
		// order) and the final 0.5 s add up to 1.8 s, so the field has arrived before the unlock.
		iTween.MoveTo(inputName.gameObject, iTween.Hash("y", inputNameHidePos.y, "time", 1.3, "islocal", true, "transition", "easeInExpo"));
		yield return new WaitForSeconds(0.4f);
		yield return StartCoroutine(ScaleDownGO(playOnlineButtonGO));
		yield return StartCoroutine(ScaleDownGO(playLocalButtonGO));
		yield return StartCoroutine(ScaleDownGO(logo));
		yield return new WaitForSeconds(0.5f);
		UIController.Instance.UpdateLock(false);
	}

	IEnumerator ScaleUpGO(GameObject go)
	{
		go.SetActive(true);
		// Starts from the 0.3 scale where ScaleDownGO leaves objects. The wait matches the 0.3 s
		// tween, so callers that yield on it animate one object after another.
		go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		iTween.ScaleTo(go,
			iTween.Hash(
				"scale", new Vector3(1f, 1f, 1f),
				"time", 0.3,
				"easetype", iTween.EaseType.easeOutBack
				)
			);
		yield return new WaitForSeconds(0.3f);
	}

	IEnumerator ScaleDownGO(GameObject go)
	{
		iTween.ScaleTo(
			go,
			iTween.Hash(
				"scale", new Vector3(0.3f, 0.3f, 0.3f),
				"time", 0.3,
				"oncomplete", "OnHide",
				"oncompletetarget", gameObject,
				"oncompleteparams", go,
				"easetype", iTween.EaseType.easeInBack
				)
			);
		yield return new WaitForSeconds(0.3f);
	}

	void OnHide(GameObject go)
	{
		go.SetActive(false);
	}
}
