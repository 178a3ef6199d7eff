/*
 * Shows a localized boost tutorial on a canvas that starts hidden and appears when a level trigger
 * fires or a trigger area is entered. When isTizen is set and DontShowOnTizen is not, Start
 * deactivates the whole sign instead.
 */
using UnityEngine;
using TMPro;

public class InGameTutorialSign : MonoBehaviour, ITriggerAreaInLevelReceiver, ITriggerInLevelReceiver
{
    public TextMeshProUGUI TutorialText = null;
    public Canvas canvas = null;
    
    public bool DontShowOnTizen;
    protected bool isTizen = false;

    public InGameTutorialSign()
	{
	}

    /// <summary>
    /// Returns false only when isTizen is true and DontShowOnTizen is false.
    /// </summary>
    protected bool shouldBeShown()
    {
        return DontShowOnTizen == true || isTizen == false;
    }

	// Use this for initialization
	void Start () 
	{
        if (shouldBeShown() == true)
        {
            if (TutorialText != null)
            {
                TutorialText.text = Utils.Localize("useBoostNow");

                // Adds the keyboard hint on a second line only if a keyboard is connected when
                // Start runs.
                if (Utils.isKeyboardConnected() == true)
                {
                    TutorialText.text += "\n" + Utils.Localize("useBoostNowKeyboardHint");
                }
            }

            // Hide on start
            if (canvas != null)
            {
                canvas.gameObject.SetActive(false);
            }
        }
        else
        {
            // Hide on start
            if (canvas != null)
            {
                canvas.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        }
	}

    public void TriggerExecuted(TriggerInLevel triggerInLevel)
    {
        if (shouldBeShown() == true)
        {
            canvas.gameObject.SetActive(true);
        }
    }


    public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel)
    {
        if (shouldBeShown() == true)
        {
            canvas.gameObject.SetActive(true);
        }
        
    }

    public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel)
	{
    }
}
