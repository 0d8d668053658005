/*
 * Switches the UI between portrait and landscape layouts when the device turns. It toggles the
 * per-orientation object sets, pins the UI root height, resizes both backgrounds, moves listed
 * objects to their per-orientation spots and recenters the logo. Awake applies the portrait layout
 * first. Update then reapplies it only when the reported orientation changes to one of the four
 * upright ones, so face-up, face-down and unknown readings keep the last layout.
 */
using UnityEngine;

public class OrientationMGR : MonoBehaviour
{
	/// <summary>
	/// Minimum and maximum height are both set to these values, which pins the virtual UI height
	/// for each orientation.
	/// </summary>
	private const int UIROOT_LANDSCAPE_MIN_HEIGHT        = 1084;   
	private const int UIROOT_PORTRAITE_MIN_HEIGHT        = 1615;
    public UITexture menuBackground;
    public Vector2 menuPortraitSize;
    public Vector2 menuLandscapeSize;


    public UITexture gameBackground;
    public Vector2 gamePortraitSize;
    public Vector2 gameLandscapeSize;

    public UIRoot currentUIRoot;

    public GameObject[] landscapeEnableObjects;
    public GameObject[] portraitEnableObjects;

    public GameObject[] rePosObjects;
    public Vector3[] landscapeRePosVectors;
    public Vector3[] portraitRePosVectors;

    public GameObject logo;
    public GameObject firstButton;

	private DeviceOrientation currentOrientation;

	void Awake()
	{
		currentOrientation = DeviceOrientation.Portrait;
		UpdateOrientation();
	}

	void Update()
	{
		if (currentOrientation == Input.deviceOrientation)
		{
			return;
		}

		// Face-up or face-down readings differ from currentOrientation on every frame but fail
		// this check, so nothing is rebuilt for them.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft ||
			Input.deviceOrientation == DeviceOrientation.LandscapeRight ||
			Input.deviceOrientation == DeviceOrientation.Portrait ||
			Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
		{
			currentOrientation = Input.deviceOrientation;
			UpdateOrientation();
		}
	}

	void UpdateOrientation()
	{
		Debug.Log("UpdateOrientation " + currentOrientation);
		UIController.Instance.UpdateBanner();
        if (currentOrientation == DeviceOrientation.LandscapeLeft ||
            currentOrientation == DeviceOrientation.LandscapeRight) 
        {
            foreach (GameObject go in landscapeEnableObjects)
            {
                go.SetActive(true);
            }

            foreach (GameObject go in portraitEnableObjects)
            {
                go.SetActive(false);
            }

            currentUIRoot.minimumHeight = UIROOT_LANDSCAPE_MIN_HEIGHT;
            currentUIRoot.maximumHeight = UIROOT_LANDSCAPE_MIN_HEIGHT;
            menuBackground.height = (int)menuLandscapeSize.y;
            menuBackground.width = (int)menuLandscapeSize.x;
            gameBackground.height = (int)gameLandscapeSize.y;
            gameBackground.width = (int)gameLandscapeSize.x;
        }
        else if (currentOrientation == DeviceOrientation.Portrait ||
                 currentOrientation == DeviceOrientation.PortraitUpsideDown)
        {
            foreach (GameObject go in landscapeEnableObjects)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in portraitEnableObjects)
            {
                go.SetActive(true);
            }

            currentUIRoot.minimumHeight = UIROOT_PORTRAITE_MIN_HEIGHT;
            currentUIRoot.maximumHeight = UIROOT_PORTRAITE_MIN_HEIGHT;
            menuBackground.height = (int)menuPortraitSize.y;
            menuBackground.width = (int)menuPortraitSize.x;
            gameBackground.height = (int)gamePortraitSize.y;
            gameBackground.width = (int)gamePortraitSize.x;
        }

        menuBackground.Update();
        gameBackground.Update();

        // rePosObjects pairs by index with landscapeRePosVectors and portraitRePosVectors, so both
        // arrays need at least as many entries. Null entries are skipped, and only x and y change
        // while z is kept.
        for (int i = 0; i < rePosObjects.Length; i++)
        {
            GameObject go = rePosObjects[i];
            if (go == null)
            {
                continue;
            }
            Vector3 currentPos = go.transform.localPosition;
            Vector3 newPos = Vector3.zero;
            if (currentOrientation == DeviceOrientation.LandscapeLeft ||
                currentOrientation == DeviceOrientation.LandscapeRight)
            {                
                newPos = landscapeRePosVectors[i];
            }
            else if (currentOrientation == DeviceOrientation.Portrait ||
                    currentOrientation == DeviceOrientation.PortraitUpsideDown)
            {
                newPos = portraitRePosVectors[i];
            }
            go.transform.localPosition = new Vector3(newPos.x,newPos.y, currentPos.z);
        }
        // Places the logo halfway between the first button and the top edge, which sits at half
        // the root height. In portrait, 1615 / 2 is 807 in integer division, so a button at y =
        // 100 puts the logo at (100 + 807) / 2 = 453.5.
        logo.transform.localPosition = new Vector3(0, (firstButton.transform.localPosition.y + (currentUIRoot.minimumHeight/2))/2,
                                                    logo.transform.localPosition.z);
        // Stones are updated last, once the root height, backgrounds and object positions are set
        // for the new orientation.
        GameField.Instance.UpdateStones();
	}
}
