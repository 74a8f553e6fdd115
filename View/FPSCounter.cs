/*
 * Sets the frame-rate cap and, while the DebugConfig CatLog flag is on, measures and draws frames
 * per second. Awake leaves the rate uncapped (-1) in the Windows editor; on other platforms it
 * turns off Unity logging and caps at 60. Update counts frames until more than fpsMeasuringDelta
 * seconds pass, then stores the average and resets both counters.
 */
using UnityEngine;
using ElnoNia;

public class FPSCounter : MonoBehaviour {

    float timePassed;
    int m_FrameCount = 0;
    float m_FPS = 0;
    int targetFrameRate = 60;
    public float fpsMeasuringDelta = 1.0F;

    void Awake()
    {
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            targetFrameRate = -1;
        }
        else
        {
            Debug.unityLogger.logEnabled = false;
            targetFrameRate = 60;
        }
        Application.targetFrameRate = targetFrameRate;
    }

    void Start()
    {
        if (CyroZa.LogicSingleton<DebugConfig>.Inst.CatLog)
        {
            timePassed = 0.0f;
        }
    }

    void Update()
    {
        if (CyroZa.LogicSingleton<DebugConfig>.Inst.CatLog)
        {
            m_FrameCount = m_FrameCount + 1;
            timePassed += Time.deltaTime;
            if (timePassed > fpsMeasuringDelta)
            {
                // Dividing by the real elapsed time rather than the threshold absorbs the
                // overshoot: 61 frames over 1.02 s gives about 59.8.
                m_FPS = m_FrameCount / timePassed;
                timePassed = 0.0f;
                m_FrameCount = 0;
            }
        }
    }

    void OnGUI()
    {
        if (CyroZa.LogicSingleton<DebugConfig>.Inst.CatLog)
        {
            GUIStyle fontStyle = new GUIStyle();
            fontStyle.normal.background = null;            //设置背景填充 
            fontStyle.normal.textColor = new Color(0.94f, 0.28f, 1);
            fontStyle.fontSize = 40;
            GUI.Label(new Rect(Screen.width / 2 - 40, 0, 200, 200), "FPS: " + m_FPS, fontStyle);
        }
    }
}
