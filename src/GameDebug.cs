/*
 * Measures the frame rate over short windows and passes it, the fixed-step rate and the current
 * control scheme to the debug panel; all of this happens only when Config.DEBUG is set.
 */
using UnityEngine;
using CE.Utils;
using TMPro;
using CE.Utils.EditorUtils;

public class GameDebug : MonoBehaviour {

    public UiRefsDebug uiRefs;
    public Main main;

    private int m_frameCounter;
    private float m_timeCounter;
    private float m_lastFramerate;

    /// <summary>
    /// Length in seconds of each averaging window.
    /// </summary>
    private float m_refreshTime = 0.3f;

    void Start()
    {
       uiRefs.isShown = Config.DEBUG;
       enabled = Config.DEBUG;
    }

    public string ConsoleText
    {
        set
        {
            uiRefs.statsText = "\n" + value;
        }
    }

    void Update()
    {
        if (!Config.DEBUG)
        {
            return;
        }

        if (m_timeCounter < m_refreshTime)
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            // The frame count is divided by the summed time, rounded to one decimal and scaled by
            // timeScale. For example, 18 frames over 0.3 s gives 60.0, or 30.0 at timeScale 0.5.
            m_lastFramerate = Mathf.Round((m_frameCounter / m_timeCounter) * 10f) / 10f * Time.timeScale;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;

            uiRefs.fps = m_lastFramerate;
            // A fixedDeltaTime of 0.02 gives 50.
            uiRefs.fixedFps = Mathf.Round(1 / Time.fixedDeltaTime);

            uiRefs.controlScheme = main.ControlScheme;
        }
    }
}
