/*
 * Turns named screen objects on and off. On the first frame Update activates every screen when
 * initialScreens has any entry. On the next frame it leaves active only the screens named in
 * initialScreens, and on the frame after that it disables itself. EnableScreen, DisableScreen and
 * ToggleScreen act on the first screen whose name matches exactly and do nothing when none
 * matches.
 */
using UnityEngine;

public class UIScreenManager : MonoBehaviour
{
	// An individual screen
	[System.Serializable]
	public class UIScreen
	{
		public string name;
		public GameObject screen;
    }

    // Initial screens
    public string[] initialScreens;

	// All screens
	public UIScreen[] screens;
    bool isInitialized = false;
    bool defaultScreensEnabled = false;

    private void Update()
    {
        if(isInitialized)
        {
            this.enabled = false;
            return;
        }

        // Enable/Disable initial screens
        if (defaultScreensEnabled)
        {
            foreach (UIScreen uiScreen in screens)
            {
                // The inner loop stops at a match with the screen active; with no match, every
                // pass sets it inactive, so a screen ends active exactly when its name is listed.
                foreach(string screenName in initialScreens)
                {
                    if (uiScreen.name == screenName)
                    {
                        uiScreen.screen.SetActive(true);
                        break;
                    }
                    else
                    {
                        uiScreen.screen.SetActive(false);
                    }

                }
            }
            isInitialized = true;
        }
        else
        {
            //This shouldn't be sent to false, we wait to allow all elements to be setup before turning on necessary screen objects
            foreach (UIScreen uiScreen in screens)
            {
                foreach (string screenName in initialScreens)
                {
                    // Runs once per initial screen name but only ever sets active, so the repeats
                    // change nothing.
                    uiScreen.screen.SetActive(true);
                }
            }
            defaultScreensEnabled = true;
        }

    }
	
	// Enable/Disable screens
	public void EnableScreen( string screenName )
	{
		foreach(UIScreen uiScreen in screens)
		{
			if(uiScreen.name == screenName)
			{
				uiScreen.screen.SetActive(true);
				break;
			}
		}
	}

	public void DisableScreen( string screenName )
	{
		foreach(UIScreen uiScreen in screens)
		{
			if(uiScreen.name == screenName)
			{
				uiScreen.screen.SetActive(false);
				break;
			}
		}
	}

	public void ToggleScreen( string screenName )
	{
		foreach(UIScreen uiScreen in screens)
		{
			if(uiScreen.name == screenName)
			{
				uiScreen.screen.SetActive(!uiScreen.screen.activeSelf);
				break;
			}
		}
	}
}
