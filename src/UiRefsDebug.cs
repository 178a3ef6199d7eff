/*
 * Debug panel view that rebuilds its stats label every frame from fields other code fills in. It
 * also prepends any pending console message to the console label and shows or hides its content
 * when the debug button is pressed.
 */
using UnityEngine;
using TMPro;

public class UiRefsDebug : UiRefs, IUiInputReceiver {

    [SerializeField]
    protected TextMeshProUGUI StatsLbl;
    [SerializeField]
    protected TextMeshProUGUI ConsoleLbl;

    [SerializeField]
    protected GameObject ContentCtn;

    [System.NonSerialized]
    public float fps;

    [System.NonSerialized]
    public float fixedFps;

    [System.NonSerialized]
    public string statsText = string.Empty;

    [System.NonSerialized]
    public string consoleText;

    [System.NonSerialized]
    public ControlScheme controlScheme;

    void Update()
    {
        StatsLbl.text = "fps: " + fps + " ctrl: " + controlScheme;
        StatsLbl.text += "\n" + statsText;

        // A pending message goes on top, followed by at most the first 200 characters of the old
        // text, so older lines fall off. Clearing consoleText means each message is added only
        // once.
        if (consoleText != null)
        {
            ConsoleLbl.text = consoleText + "\n" 
                + ConsoleLbl.text.Substring(0, Mathf.Min(ConsoleLbl.text.Length, 200));
            consoleText = null;
        }
    }

    public void OnPointerDown(GameObject target, Vector2 position)
    {
        switch (target.name)
        {
            case "DebugBtn":
                // Each press on the object named DebugBtn flips the content container's
                // visibility.
                ContentCtn.SetActive(!ContentCtn.activeInHierarchy);
                break;
        }
    }

    public void OnPointerUp(GameObject target, Vector2 position)
    {
        
    }
}
