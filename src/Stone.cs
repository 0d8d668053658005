/*
 * A board stone that passes button press and release to onPressed, but only when the game stage,
 * the local turn and the round colour allow it. Update also builds press and release from the raw
 * pointer state. Holding the pointer while hovering the stone presses it, and letting go anywhere
 * releases it.
 */
using UnityEngine;
using System;

public class Stone : MonoBehaviour {
	public Action<Stone, bool> onPressed;
	public UIImageButton 	button;
	public StonePoint 		stonePoint;
	public bool				isBlue;
	private bool 			isStonePressed;

	public bool isFriendly {
		get {
			return (isBlue && GameField.Instance.currentPlayer == Player.Blue) || 
					(!isBlue && GameField.Instance.currentPlayer == Player.Yellow);
		}
	}

	void Start () {
		button.onPress += OnButtonPressed;
	}

	void Update () {
		if (GameField.Instance.currentGameStage == GameStage.PutStonesToThePoints) return;
		if (!isStonePressed && UICamera.hoveredObject == button.gameObject) {
			if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
				button.SendMessage ("OnPress", true);
			}
		} 
		if (isStonePressed && Input.touchCount == 0 && !Input.GetMouseButton(0)) {
			button.SendMessage ("OnPress", false);
		}
	}

	void OnButtonPressed (bool isPressed)
	{
		CheckMove(isPressed);
	}

	void CheckMove (bool isPressed)
	{
		// Repeated states are ignored. The state is recorded before the turn checks, so a press
		// those checks reject still needs a release before another press counts.
		if (isStonePressed == isPressed) 								return;
		isStonePressed = isPressed;
		if (GameField.Instance.currentGameStage == GameStage.PutStonesToThePoints) return;
		if (GameField.Instance.LocalPlayerTurn == false) 				return;
		if (isBlue) {
			if (GameField.Instance.roundBlue == false) return;
		} else {
			if (GameField.Instance.roundBlue == true) return;
		}
		if (onPressed != null) {
			onPressed (this, isPressed);
		}
	}

	public void SetBasePosition()
	{
		if (stonePoint == null) return;
		// Only x and y follow the point; the stone keeps its own z.
		transform.position = new Vector3 (stonePoint.transform.position.x, stonePoint.transform.position.y, transform.position.z);
	}

}
