/*
 * Static helpers shared by view code. They cover string joining through one reused builder,
 * parsing of comma/semicolon position strings, guarded activation, a short hit flash that swaps a
 * sprite's material and restores it after a DOTween timer, guide start-up gated by a stored
 * preference, number and duration formatting, child clearing, and a sprite cache keyed by path.
 * Static state here is the builder, three lazily loaded materials and the sprite cache.
 * CollectUnityAllData empties that cache before unloading resources, so later LoadAtlasRes calls
 * load again from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using View;
using DG.Tweening;
using ElnoNia;
using JALNEDOR;
/// <summary>
/// 工具类
/// </summary>
public class UtilTools
{
    public static bool bFirstShowVipRedDot = true;
    public static bool bFirstShowNotice = true;

    public UtilTools()
    {

    }

    /// <summary>
    /// 字符串拼接
    /// </summary>
    /// <param name="oArg1"></param>
    /// <param name="oArg2"></param>
    /// <param name="oArg3"></param>
    /// <param name="oArg4"></param>
    /// <param name="oArg5"></param>
    /// <param name="oArg6"></param>
    /// <param name="oArg7"></param>
    /// <param name="oArg8"></param>
    /// <param name="oArg9"></param>
    static StringBuilder mstrbuilder = new StringBuilder();
    /// <summary>
    /// Appends each non-null argument in order using its default ToString, so StringBuilder(1, ",",
    /// 2) gives "1,2", and null arguments add nothing. The one shared builder is emptied at the
    /// start of every call.
    /// </summary>
    public static string StringBuilder(object oArg1 = null, object oArg2 = null, object oArg3 = null, object oArg4 = null, object oArg5 = null,
        object oArg6 = null, object oArg7 = null, object oArg8 = null, object oArg9 = null)
    {
        mstrbuilder.Remove(0, mstrbuilder.Length);
        if (oArg1 != null)
            mstrbuilder.Append(oArg1);
        if (oArg2 != null)
            mstrbuilder.Append(oArg2);
        if (oArg3 != null)
            mstrbuilder.Append(oArg3);
        if (oArg4 != null)
            mstrbuilder.Append(oArg4);
        if (oArg5 != null)
            mstrbuilder.Append(oArg5);
        if (oArg6 != null)
            mstrbuilder.Append(oArg6);
        if (oArg7 != null)
            mstrbuilder.Append(oArg7);
        if (oArg8 != null)
            mstrbuilder.Append(oArg8);
        if (oArg9 != null)
            mstrbuilder.Append(oArg9);
        return mstrbuilder.ToString();
    }

    /// <summary>
    /// 将vector3 以string类型返回
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static string Vector3String(Vector3 v)
    {
        string vec;
        vec = StringBuilder(v.x, ",", v.y, ",", v.z);
        return vec;
    }

    /// <summary>
    /// 将string id结构转vector3
    /// </summary>
    /// <param name="strPositionData">string 结构 x,y,z;x,y,z;x,y,z;x,y,z;x,y,z;</param>
    /// <returns></returns>
    public static List<Vector3> StringToVector3(string strPositionData)
    {
        List<Vector3> listPos = new List<Vector3>();
        if (!string.IsNullOrEmpty(strPositionData))
        {
            // A trailing ';' leaves an empty last element, which the check below skips, so
            // "1,2,3;4,5,6;" yields two vectors and null or empty input yields an empty list.
            string[] strRow = strPositionData.Split(';');//分割 行
            for (int index = 0; index < strRow.Length; ++index)
            {
                if (string.IsNullOrEmpty(strRow[index]))
                    continue;
                string[] strColumn = strRow[index].Split(',');//分割 位置
                Vector3 nowPos = Vector3.zero;
                // Each row needs at least three comma-separated numbers. Fewer throws
                // IndexOutOfRangeException, a non-number throws FormatException from float.Parse,
                // no list is returned in either case, and extra columns are ignored.
                nowPos.x = float.Parse(strColumn[0]);
                nowPos.y = float.Parse(strColumn[1]);
                nowPos.z = float.Parse(strColumn[2]);
                listPos.Add(nowPos);
            }
        }
        return listPos;
    }
    /// <summary>
    /// 将string id结构转vector2
    /// </summary>
    /// <param name="strPositionData">string 结构 x,y</param>
    /// <returns></returns>
    /// 
    public static Vector2 StringToVector2(string strPositionData)
    {
        // Null or empty input gives Vector2.zero; otherwise "3,4.5" gives (3, 4.5).
        Vector2 vec2 = Vector2.zero;
        if (!string.IsNullOrEmpty(strPositionData))
        {
            string[] strColumn = strPositionData.Split(',');//分割 位置
            vec2.x = float.Parse(strColumn[0]);
            vec2.y = float.Parse(strColumn[1]);
        }
        return vec2;
    }
    /// <summary>
    /// 仅在激活状态不同时设置
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetActiveSafe(GameObject obj, bool value)
    {
        // Unlike the GameObject extension, this ignores null and compares activeSelf in both
        // directions, so SetActive runs only when the object's own flag differs.
        if (null == obj)
        {
            return;
        }

        if (obj.activeSelf != value)
        {
            obj.SetActive(value);
        }
    }

    private static Material defaultMaterial = null;
    private static Material flashWhiteMaterial = null;
    private static Material flashRedMaterial = null;

    //受击材质逻辑
    public static void SetHitFlashWhite(GameObject obj, bool bWhite = true)
    {
        // Each material loads on first use and stays in its static field; a failed load leaves the
        // field null, so the next call tries again.
        string materialFilePath = "Effect/NewMaterials/";

        if (null == defaultMaterial)
        {
            string defaultMaterialPath = ResourceManager.MergePathAndName("DefaultSprite", materialFilePath);
            UnityEngine.Object defaultMaterialObj = Singleton<ResourceManager>.Instance.Load(defaultMaterialPath);
            if (null != defaultMaterialObj) { defaultMaterial = defaultMaterialObj as Material; }
        }

        if (null == flashWhiteMaterial)
        {
            string flashWhiteMaterialPath = ResourceManager.MergePathAndName("HitFlashWhite", materialFilePath);
            UnityEngine.Object flashWhiteMaterialObj = Singleton<ResourceManager>.Instance.Load(flashWhiteMaterialPath);
            if (null != flashWhiteMaterialObj) { flashWhiteMaterial = flashWhiteMaterialObj as Material; }
        }

        if (null == flashRedMaterial)
        {
            string flashRedMaterialPath = ResourceManager.MergePathAndName("HitFlashRed", materialFilePath);
            UnityEngine.Object flashRedMaterialObj = Singleton<ResourceManager>.Instance.Load(flashRedMaterialPath);
            if (null != flashRedMaterialObj) { flashRedMaterial = flashRedMaterialObj as Material; }
        }

        if (null == defaultMaterial || null == flashWhiteMaterial || null == flashRedMaterial)
        {
            return;
        }

        // The flash targets the SpriteRenderer on the first PolygonCollider2D found on obj or its
        // children; an object without one is left unchanged.
        PolygonCollider2D polygonCollider = obj.GetComponentInChildren<PolygonCollider2D>();
        if (null == polygonCollider)
        {
            return;
        }

        Material mat = polygonCollider.GetComponent<SpriteRenderer>().material;
        if (bWhite)
        {
            // When the renderer already shows the requested flash material, no second timer is
            // started.
            if (mat == flashWhiteMaterial)
            {
                return;
            }

            polygonCollider.GetComponent<SpriteRenderer>().material = flashWhiteMaterial;
        }
        else
        {
            if (mat == flashRedMaterial)
            {
                return;
            }

            polygonCollider.GetComponent<SpriteRenderer>().material = flashRedMaterial;
        }

        // The tween only drives a throwaway local from 0 to 1 over 0.1 seconds, acting as a timer;
        // on completion the same renderer gets the default material back.
        float duration = 0.1f;
        float currTime = 0;
        DOTween.To(() => { return currTime; }, (x) => { currTime = x; }, 1, duration)
            .OnComplete(() =>
            {
                polygonCollider.GetComponent<SpriteRenderer>().material = defaultMaterial;
            });

    }

    public static bool SetGuide(int nGuideIndex)
    {
        // Returns false without showing anything if the table is missing or has no entry or an
        // empty list for the index, if the first item has no preference key, or if the stored
        // value already equals nGuideIndex. It returns true only after the panel is started.
        Dictionary<int, List<GuideItem>> guideTable = GuideCfg.guideDic;
        if (guideTable == null ||
            guideTable.ContainsKey(nGuideIndex) == false)
            return false;
        List<GuideItem> guideTable2 = null;
        guideTable.TryGetValue(nGuideIndex, out guideTable2);
        if (guideTable2 == null || guideTable2.Count <= 0)
            return false;

        string sPlayerPref = guideTable2[0].strPlayerPref;
        if (string.IsNullOrEmpty(sPlayerPref))
            return false;
        int nCurIndex = Singleton<View.ClientEnv>.Instance.PlayerPrefs_GetInt(sPlayerPref, 0);
        if (nCurIndex == nGuideIndex)
            return false;

        GuidePanel guidePanel = SingletonView<UIMgr>.Instance.Get<GuidePanel>() as GuidePanel;
        if (null == guidePanel)
        {
            guidePanel = SingletonView<UIMgr>.Instance.CreateUI<GuidePanel>(true) as GuidePanel;
        }

        if (null == guidePanel)
            return false;

        guidePanel.SetGuildeStart(nGuideIndex, sPlayerPref);

        return true;
    }

    //数字格式化达到万级别的添加单位
    public static string SetGoldFormat(long goldNum)
    {
        // Values up to and including 10000 keep their plain digits. Larger ones are divided by
        // 10000 and get a 万 suffix, so 25000 becomes "2.5万" while 10000 stays "10000".
        string goldStr = goldNum.ToString();
        if (goldNum > 10000)
        {
            float num = goldNum * 1.0f / 10000;
            goldStr = UtilTools.StringBuilder(num, "万");
        }
        return goldStr;
    }

    /// <summary>
    /// 把time（单位秒）转换为xxx天xx小时xx分钟xx秒的形式 hasSec为是否返回秒数
    /// </summary>
    /// <returns>The count down time string.</returns>
    /// <param name="time">Time.</param>
    /// <param name="hasSec">If set to <c>true</c> has sec.</param>
    /// 
    public static string HandleCountDownTime(long time, bool hasSec = true)
    {
        // Splits seconds into days, hours, minutes and seconds, so 90061 gives 1天1时1分1秒.
        // Convert.ToInt16 throws OverflowException once the day count passes 32767, and negative
        // input gives negative parts.
        int day = Convert.ToInt16(time / (3600 * 24));

        int hour = Convert.ToInt16((time % (3600 * 24)) / (3600));

        int minute = Convert.ToInt16((time % (3600 * 24) % (3600)) / (60));

        int second = Convert.ToInt16((time % (3600 * 24) % (3600)) % (60));

        if (hasSec)
        {
            return string.Format("{0}天{1}时{2}分{3}秒", day, hour, minute, second);
        }
        else
        {
            // Without seconds the remainder is dropped, not rounded, so 90061 gives "1天1时1分".
            return string.Format("{0}天{1}时{2}分", day, hour, minute);
        }
    }

    /// <summary>
    /// 浮点数是否近似等于0
    /// </summary>
    /// <param name="fValue"></param>
    /// <returns></returns>
    public static bool FloatCompareZero(float fValue)
    {
        // The bound is inclusive: 0.001f counts as zero and 0.0011f does not.
        const float FLOAT_ZERO = 0.001f;
        if (System.Math.Abs(fValue) <= FLOAT_ZERO)
            return true;

        return false;
    }

    public static void ClearTranAllChild(Transform transform)
    {
        if (transform == null)
            return;
        // Destroy takes effect only at the end of the frame, so childCount does not shrink during
        // the loop and every child is visited. DetachChildren then unparents them at once, so the
        // transform reports no children straight away.
        for (int i = 0; i < transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }

    /// <summary>
    /// 缓存预置
    /// </summary>
    private static Dictionary<string, Sprite[]> atlasCacheDic = new Dictionary<string, Sprite[]>();
    public static Sprite[] LoadAtlasRes(string strPath)
    {
        if (string.IsNullOrEmpty(strPath))
        {
            return null;
        }

        // Each path is cached after its first load, including an empty array when nothing is found
        // there, until CollectUnityAllData clears the cache.
        if (atlasCacheDic.ContainsKey(strPath))
        {
            return atlasCacheDic[strPath];
        }

        Sprite[] spArr = Resources.LoadAll<Sprite>(strPath);

        atlasCacheDic.Add(strPath, spArr);
        return spArr;
    }

    /// <summary>
    /// The sprite cache is emptied first so its arrays no longer hold references to sprites while
    /// the resource manager unloads and the collector runs.
    /// </summary>
    static public void CollectUnityAllData()
    {
        //清理Memory, 代码来自官网指引
        atlasCacheDic.Clear();
        // Clears Unity's cache of referenced Assets and reclaims the memory. 
        // The script must stop referencing your Asset references to unload them from memory.
        Singleton<ResourceManager>.Instance.UnloadAll();
        // Collect all generations.
        System.GC.Collect();

    }


}
