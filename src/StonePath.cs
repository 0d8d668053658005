/*
 * A segment between two StonePoints that lights end glows for a selected stone, hides them, and
 * gives geometry for dragging along it. UpdateForStone records currentStone and fades in the
 * colour-matching glow on each end that is empty or holds GameField's current stone. HideGlow
 * clears that record. It keeps an end lit while another path in GameField.possiblePaths has the
 * same point1, or the same point2. GetPosition projects a point onto the segment, and GetDistance
 * measures how far a point lies from its line.
 */
using UnityEngine;

public class StonePath : MonoBehaviour {
	public StonePoint point1;
	public StonePoint point2;
	public UISprite blueSprite;
	public UISprite yellowSprite;
	public bool levelUp;
	private float 			a1,b1,c1;
	private float 			stoneOffset;
	public Stone			currentStone;

	public void UpdateForStone(Stone stone)
	{
		if (!UIController.Instance.enableFieldGlow) return;
		// Repeated calls for the same stone do nothing, so a running fade is not restarted.
		if (currentStone == stone) return;
		currentStone = stone;
		if (stone.isBlue) {
			if (point1.stone == null || GameField.Instance.currentStone == point1.stone) {
				TweenAlpha.Begin (point1.blueSprite.gameObject, 0.3f, 1f);
			}
			if (point2.stone == null || GameField.Instance.currentStone == point2.stone) {
				TweenAlpha.Begin (point2.blueSprite.gameObject, 0.3f, 1f);
			}
		} else {
			if (point1.stone == null || GameField.Instance.currentStone == point1.stone) {
				TweenAlpha.Begin (point1.yellowSprite.gameObject, 0.3f, 1f);
			}
			if (point2.stone == null || GameField.Instance.currentStone == point2.stone) {
				TweenAlpha.Begin (point2.yellowSprite.gameObject, 0.3f, 1f);
			}
		}
	}

	public void EnablePoint1 ()
	{
		if (!UIController.Instance.enableFieldGlow || currentStone == null) return;
		if (currentStone.isBlue) {
			TweenAlpha.Begin (point1.blueSprite.gameObject, 0.3f, 1f);
		} else {
			TweenAlpha.Begin (point1.yellowSprite.gameObject, 0.3f, 1f);
		}
	}

	public void DisablePoint1 ()
	{
		// The glows are made active but set to alpha 0 at once, so a later TweenAlpha fade-in can
		// show them.
		point1.yellowSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (point1.yellowSprite.gameObject, 0, 0);
		point1.blueSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (point1.blueSprite.gameObject, 0, 0);
	}

	public void DisableGlow ()
	{
		yellowSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (yellowSprite.gameObject, 0, 0);
		blueSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (blueSprite.gameObject, 0, 0);
		DisablePoint1 ();
		point2.blueSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (point2.blueSprite.gameObject, 0, 0);
		point2.yellowSprite.gameObject.SetActive (true);
		TweenAlpha.Begin (point2.yellowSprite.gameObject, 0, 0);
	}

	public void HideGlow()
	{
		// Does nothing when no stone is set or when this is GameField's current path.
		if (currentStone == null || GameField.Instance.currentPath == this) return;
		bool point1_ok = true;
		foreach (StonePath path in GameField.Instance.possiblePaths) {
			if (path.point1 == point1) {
				point1_ok = false;
				break;
			}
		}
		if (point1_ok) {
			TweenAlpha.Begin (point1.yellowSprite.gameObject, 0.3f, 0f);
			TweenAlpha.Begin (point1.blueSprite.gameObject, 0.3f, 0f);
		}

		point1_ok = true;
		foreach (StonePath path in GameField.Instance.possiblePaths) {
			if (path.point2 == point2) {
				point1_ok = false;
				break;
			}
		}

		if (point1_ok) {
			TweenAlpha.Begin (point2.yellowSprite.gameObject, 0.3f, 0f);
			TweenAlpha.Begin (point2.blueSprite.gameObject, 0.3f, 0f);
		}
		TweenAlpha.Begin (yellowSprite.gameObject, 0.3f, 0f);
		TweenAlpha.Begin (blueSprite.gameObject, 0.3f, 0f); 
		currentStone = null;
	}

	public Vector3 GetPosition(Vector3 inputPosition)
	{
		float ax = point1.transform.position.x;
		float ay = point1.transform.position.y;
		float bx = point2.transform.position.x;
		float by = point2.transform.position.y;
		float px = inputPosition.x;
		float py = inputPosition.y;
		float xDelta = bx - ax;
		float yDelta = by - ay;

		// u is the input projected onto the segment as a fraction of its length: 0 at point1, 1 at
		// point2. Example: ends (0,0) and (2,0) with input (1.5,3) give u = 3/4 = 0.75 and result
		// (1.5,0); input (3,0) gives 1.5, which is clamped to 1.
		float u = ((px - ax) * xDelta + (py - ay) * yDelta) / (xDelta * xDelta + yDelta * yDelta);
		u = Mathf.Clamp01(u);
		return Vector3.Lerp (point1.transform.position, point2.transform.position, u);
	}

	public float GetDistance (Vector3 point)
	{
		// Distance from the point to the line through the ends: twice the triangle area (Heron's
		// formula) divided by the base. Example: sides 4, 3, 5 give area 6, so distance 3. A point on
		// the line can make the product a rounding error below 0, which counts as 0.
		float a = (point2.transform.position - point1.transform.position).magnitude;
		float b = (point          - point1.transform.position).magnitude;
		float c = (point2.transform.position - point         ).magnitude;
		float p = (a+b+c)/2f;
		return 2f * Mathf.Sqrt (Mathf.Max (0f, p * (p-a) * (p-b) * (p-c))) / a;
	}

	public StonePoint GetEndPoint ()
	{
		// point2 is the end returned as the path's destination.
		return point2;
	}
}
