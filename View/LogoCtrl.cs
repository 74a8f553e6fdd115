/*
 * Logs Unity's data, streaming-assets, temporary-cache and persistent-data directory paths to the
 * console once, when the component starts.
 */
using UnityEngine;

public class LogoCtrl : MonoBehaviour
{

    void Start()
    {
        Debug.Log("Application.dataPath : "+Application.dataPath);
        Debug.Log("Application.streamingAssetsPath  : "+Application.streamingAssetsPath);
        Debug.Log("Application.temporaryCachePath  : "+Application.temporaryCachePath);
        Debug.Log("Application.persistentDataPath\u2002\u2002 : "+Application.persistentDataPath);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
