/*
 * Test GUI for TimerManager. Buttons start a one-shot delayed timer that passes "111" to its
 * callback, start a repeating timer, destroy the repeating timer by name, or clear every timer.
 * Timers are keyed by name, so the start buttons first check IsHaveTimer to avoid adding the same
 * name twice.
 */
using UnityEngine;

//Timer 使用示例Example
public class TimerExample : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        if (GUILayout.Button("DELAYTIME"))
        {
            if (!TimerManager.IsHaveTimer("DELAYTIME"))
            {
                TimerManager.AddDelayTimer("DELAYTIME", 5, DelayTimeCallBack, "111");
            }
            
        }

        if (GUILayout.Button("REPEAT"))
        {
            if (!TimerManager.IsHaveTimer("REPEAT"))
            {
                TimerManager.AddTimerRepeat("REPEAT", 2, RepetTimeCallBack);
            }
        }

        if (GUILayout.Button("DestroyTimer"))
        {
              TimerManager.DestroyTimer("REPEAT");
        }

        if (GUILayout.Button("ClearAllTimer"))
        {
           TimerManager.ClearAllTimer();
        }
    }

    void DelayTimeCallBack(params object[] args)
    {

        // Guards the args[0] read for a timer added without extra arguments.
        if (args.Length <= 0)
            return;

        string tempString = (string)args[0];

        Debug.LogError("---------------------DelayTimeCallBack " + tempString);
    }


    void RepetTimeCallBack(params object[] args)
    {
        Debug.LogError("---------------------RepetTimeCallBack ");

    }
}
