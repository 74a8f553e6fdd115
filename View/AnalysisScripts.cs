/*
 * Shows managed heap size, managed heap in use and total allocated memory, in megabytes, on
 * screen. Update adds up frame time and resamples the three profiler values once more than
 * fpsMeasuringDelta seconds have passed. OnGUI draws the last sampled values on every GUI pass, so
 * they read zero until the first sample.
 */
using UnityEngine;
using Profiler = UnityEngine.Profiling.Profiler;

public class AnalysisScripts : MonoBehaviour {

    float timePassed;
    int nMonoHeapSize;
    int nMonoUsedSize;
    int nTotalAllocatedMemory;
   
    public float fpsMeasuringDelta = 1.0F;

    void Awake()
    {
       
    }

    void Start()
    {
        timePassed = 0.0f;
    }

    void Update()
    {
        timePassed += Time.deltaTime;
        if (timePassed > fpsMeasuringDelta)
        {        
            // Integer division truncates: 3,670,016 bytes gives 3.
            nMonoHeapSize = (int)Profiler.GetMonoHeapSize() / 1024 / 1024;
            nMonoUsedSize = (int)Profiler.GetMonoUsedSize() / 1024 / 1024;
            nTotalAllocatedMemory = (int)Profiler.GetTotalAllocatedMemory() / 1024 / 1024;
            timePassed = 0.0f;
        }
    }

    void OnGUI()
    {
        GUIStyle fontStyle = new GUIStyle();
        fontStyle.normal.background = null;            //设置背景填充 
        fontStyle.normal.textColor = new Color(0.94f, 0.28f, 1);
        fontStyle.fontSize = 40;
        GUILayout.Label("MonoHeapSize: " + nMonoHeapSize, fontStyle);
        GUILayout.Space(20);
        GUILayout.Label("MonoUsedSize: " + nMonoUsedSize, fontStyle);
            GUILayout.Label("TotalAllocatedMemory:" + nTotalAllocatedMemory, fontStyle);  
    }
}
