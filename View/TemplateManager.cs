/*
 * Loads the listed config tables and serves them by type. Init resets the list of table names,
 * adds UiPanel and UiString, and loads each one from under ClientConfigs/ through ResourceManager.
 * Each result that is a TemplateData is registered under its runtime type and initialized.
 * GetTemplateData<T> returns the object registered for exactly type T, or null.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 模板数据管理
/// </summary>
public class TemplateManager
{
    static readonly string XML_FILE_Path = "ClientConfigs/";

    static List<string> tableNeedtoLoad = new List<string>();
    static Dictionary<Type, object> templateDataDic = new Dictionary<Type, object>();
    
    /// <summary>
    /// 初始化加载模板表
    /// </summary>
    public static void Init()
    {
        tableNeedtoLoad.Clear();
        tableNeedtoLoad.Add("UiPanel");
        tableNeedtoLoad.Add("UiString");
        // ------此处手动添加新的表单------

        LoadResourceScriptObjects();
    }

    public static T GetTemplateData<T>() where T : TemplateData
    {
        if (templateDataDic.ContainsKey(typeof(T)))
        {
            return (T)templateDataDic[typeof(T)];
        }

        return null;
    }

    static void LoadResourceScriptObjects()
    {
        for (int i = 0; i < tableNeedtoLoad.Count; i++)
        {
            int j = i;

            string resPath = View.ResourceManager.MergePathAndName(tableNeedtoLoad[j], XML_FILE_Path);

            UnityEngine.Object res = View.ResourceManager.Instance.Load(resPath);
            if (null != res)
            {
                try
                {
                    TemplateData obj = res as TemplateData;
                    if (null != obj)
                    {
                        var type = obj.GetType();
                        // The first object registered for a type is kept, and the dictionary is
                        // never cleared. A later load of the same type is still initialized, but
                        // lookups keep returning the earlier object.
                        if (!templateDataDic.ContainsKey(type))
                        {
                            templateDataDic.Add(type, obj);
                        }
                        obj.Init();
                    }
                }
                catch (Exception e)
                {
                    // A failure in one table is logged with its path, and loading carries on with
                    // the next table.
                    Debug.LogErrorFormat("Init template error! path:{0}, exception is : \n {1} ", resPath, e.ToString());
                }
            }
            else
            {
                Debug.LogErrorFormat("Init template error! {0} not found", resPath);
            }
        }
    }
}
