/*
 * Holding Space hides the on-screen button, and releasing it saves the next numbered screenshot at
 * scaleIndex times the screen size. The button reappears after 3 seconds, its label shows that
 * size, and clicking it deletes all PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotsMaker : MonoBehaviour {

    private bool disableGui;
    public int scaleIndex = 2;

	// Update is called once per frame
    static int ind = 0;
	void Update () 
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            Application.CaptureScreenshot("Screenshot"+ind+".png",scaleIndex);
            ++ind;
            StartCoroutine(EnableGui());
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            disableGui = true;
        }
	}


    void OnGUI()
    {
        if (disableGui)
        {
            return;
        }
        if (GUILayout.Button(string.Format("w = {0}, h = {1}", Screen.width*scaleIndex, Screen.height*scaleIndex)))
        {
            PlayerPrefs.DeleteAll();
        }
    }

    IEnumerator EnableGui()
    {
        yield return new WaitForSeconds(3f);
        disableGui = false;
    }
}
