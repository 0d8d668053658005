/*
 * A board spot that holds at most one Stone and reports a release on an empty spot during the
 * local player's turn. ReadyForStone shows a pulsing preview in the given player's colour and
 * enables the button collider. PutStone links stone and point both ways and moves the stone there.
 * It then calls DisablePut, which hides the previews and turns the collider off again.
 */
using System;
using UnityEngine;

public class StonePoint : MonoBehaviour {
	public Action<StonePoint> onPressed;
	public int				index;
	public Stone			stone;
	public StonePoint[]		connectedStonePoints;
	public UISprite			blueSprite;
	public UISprite			yellowSprite;
	public UISprite			blueStoneSprite;	//стоунсы для рисования уровней на полосках (показывают)
	public UISprite			yellowStoneSprite;	//стоунсы для рисования уровней на полосках (показывают)
	public UIImageButton	button;

	void Start() {
		if (blueSprite != null) {
			blueSprite.gameObject.SetActive (false);
		}
		if (yellowSprite != null) {
			yellowSprite.gameObject.SetActive (false);
		}
		if (button != null) {
			button.onPress += OnButtonPressed;
		}
	}

	public void Clear() {
		// Breaks the link from both sides, so the stone no longer refers to this point.
		if (stone != null) {
			stone.stonePoint = null;
		}
		stone = null;
	}

	public void SetStone(Stone newStone) {
		// Sets only this side; unlike PutStone, the stone's stonePoint is left as it is.
		stone = newStone;
	}

	void OnButtonPressed (bool isPressed)
	{
		// Reports on release, not on press, and only for an empty point.
		if (isPressed || stone != null)	return;
		if (GameField.Instance.LocalPlayerTurn == false) return;
		if (onPressed != null) {
			onPressed (this);
		}
	}

	public void ReadyForStone(Player newPlayer) {
		// An occupied point stays disabled.
		if (stone != null) return;
		button.GetComponent<Collider>().enabled = true;
		if(newPlayer == Player.Yellow) {
			blueStoneSprite.gameObject.SetActive(false);
			yellowStoneSprite.gameObject.SetActive(true);
			// The preview starts at 0.95 and ping-pongs to 1.05 over 1 s each way, so it keeps
			// pulsing while shown.
			yellowStoneSprite.transform.localScale = new Vector3 (0.95f, 0.95f, 0.95f);
			iTween.ScaleTo (yellowStoneSprite.gameObject, iTween.Hash ("scale", new Vector3 (1.05f, 1.05f, 1.05f), 
				"islocal", true, "time", 1.0f, "easetype", iTween.EaseType.linear, "looptype", 
				iTween.LoopType.pingPong));
		} else if(newPlayer == Player.Blue) {
			blueStoneSprite.gameObject.SetActive(true);
			yellowStoneSprite.gameObject.SetActive(false);
			blueStoneSprite.transform.localScale = new Vector3 (0.95f, 0.95f, 0.95f);
			iTween.ScaleTo (blueStoneSprite.gameObject, iTween.Hash ("scale", new Vector3 (1.05f, 1.05f, 1.05f), 
				"islocal", true, "time", 1.0f, "easetype", iTween.EaseType.linear, "looptype", 
				iTween.LoopType.pingPong));
		}
	}

	public void PutStone(Stone stone){
		stone.stonePoint = this;
		this.stone = stone;
		stone.transform.position = transform.position;
		stone.gameObject.SetActive (true);
		DisablePut ();
	}

	public void DisablePut ()
	{
		blueStoneSprite.gameObject.SetActive(false);
		yellowStoneSprite.gameObject.SetActive(false);
		button.GetComponent<Collider>().enabled = false;
	}

}
