/*
 * Test GUI for TemplateManager. "Load Xml" runs TemplateManager.Init. The other buttons fetch
 * UiPanelData and log every template's ID, or look up one template by name. Those buttons rely on
 * the tables being loaded first, because GetTemplateData returns null for an unregistered type.
 */
using UnityEngine;

public class TemplateExample : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        if (GUILayout.Button("Load Xml"))
        {
            TemplateManager.Init();
        }

        if (GUILayout.Button("Get All Tpl"))
        {
            UiPanelTpl[] tpls =  TemplateManager.GetTemplateData<UiPanelData>().GetAll();
            for (int i = 0; i < tpls.Length; i++)
            {
                Debug.LogError("=====================UiPanelTpl::" + tpls[i].ID);
            }
        }


        if (GUILayout.Button("Get Single Tpl"))
        {
          UiPanelTpl tpl =   TemplateManager.GetTemplateData<UiPanelData>().GetTpl("ZhuanPanPanel");
          Debug.LogError("=====================UiPanelTpl::" + tpl.ResPath);
        }
    }
}
