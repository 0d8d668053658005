/*
 * Quits the application when Escape, which Unity also reports for Android's Back button, is
 * pressed.
 */
using UnityEngine;

public class QuitOnEscapeOrBack : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
