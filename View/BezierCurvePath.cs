/*
 * Edits a set of curve paths in the scene, including in edit mode because of ExecuteInEditMode.
 * Each path is a child GameObject of "3DSpriteTop" that carries a BaseAirLineInfo with sphere
 * control points and a LineRenderer preview. Each frame, Update redraws every entry in units by
 * flattening the control points and passing them to ElnoNia.AirPathBezier.InitbyBessel. Paths are
 * appended, removed from the end or cleared, and the set round-trips through an XML file under
 * Application.dataPath. Loading first clears every path and then rebuilds each one through
 * AddLineItem. The units array and the child objects must stay in step, because removal destroys
 * the object behind each entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

[ExecuteInEditMode]
public class BezierCurvePath : MonoBehaviour
{
    /// <summary>
    /// Every path is parented under this scene object. If it is absent, AddLineItem creates
    /// nothing.
    /// </summary>
    private const string strRootName = "3DSpriteTop";

    /// <summary>
    /// One path entry. SaveXmlData writes nIndex and strTag as the Id and Name attributes.
    /// </summary>
    [System.Serializable]
    public class CurvePathItem
    {
        public bool bShow = true;
        public int nIndex = 0;
        public string strTag = string.Empty;
        public Transform tranLineRoot;
        public LineRenderer previewLine;
    }

    /// <summary>
    /// Grows and shrinks one slot at a time through Array.Resize. New entries always go at the end,
    /// and removals always take the last entry.
    /// </summary>
    [HideInInspector]
    public CurvePathItem[] units = new CurvePathItem[0];
    public string[] strMirrorTypeArry = new string[] { "None", "LeftRight", "UpDown" };

    /// <summary>
    /// Load and save both resolve this path against Application.dataPath.
    /// </summary>
    string strPath = "/Resources/Config/AirCurveData.xml";

    void Update()
    {
        // Redraws every path each frame, so moving a sphere updates its preview immediately.
        for (int i = 0; i < units.Length; i++)
        {
            CurvePathItem item = units[i];
            DrawAirLines(item, i);
        }
    }

    #region 曲边路径操作
    public void AddLineItem(int nIndex = 0, string strAirLineName = null, List<Vector3> vec3List = null)
    {
        // Without the root object the method returns before units is resized, so no entry is
        // added.
        GameObject goRoot = GameObject.Find(strRootName);
        if (null == goRoot) return;
        Transform root = goRoot.transform;
        if (null == root) return;

        CurvePathItem item = new CurvePathItem();
        GameObject goLine = new GameObject();
        goLine.transform.parent = root;
        goLine.transform.localPosition = Vector3.zero;
        goLine.transform.localScale = Vector3.one;

        // Resizing happens first so units.Length already counts the new entry. The default key and
        // index below use that new length: with two existing paths, the new one becomes
        // "AirLine_3" with nIndex 3.
        System.Array.Resize<CurvePathItem>(ref units, units.Length + 1);

        //设置配置ID,便于读配置时使用
        string strAirLineKey = string.Empty;
        if (string.IsNullOrEmpty(strAirLineName))
        {
            strAirLineKey = "AirLine_" + units.Length;
        }
        else
        {
            strAirLineKey = strAirLineName;
        }
        item.strTag = strAirLineKey;

        // An nIndex of 0 means "not given", so a loaded Id of 0 is also replaced by the entry's
        // position count.
        if (nIndex != 0)
        {
            item.nIndex = nIndex;
        }
        else
        {
            item.nIndex = units.Length;
        }

        goLine.AddComponent<BaseAirLineInfo>();
        item.tranLineRoot = goLine.transform;
        goLine.name = strAirLineKey;
        units[units.Length - 1] = item;

        // Given positions become the local positions of the spheres under the path root. Otherwise
        // four spheres are created at the root's origin.
        if (vec3List != null && vec3List.Count > 0)
        {
            for (int i = 0; i < vec3List.Count; i++)
            {
                GameObject goPoint = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                if (null != goPoint)
                {
                    goPoint.transform.parent = goLine.transform;
                    goPoint.transform.localPosition = vec3List[i];
                    goPoint.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    goPoint.name = "point_" + i;

                    goLine.GetComponent<BaseAirLineInfo>().tranPoints.Add(goPoint.transform);
                }
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject goPoint = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                if (null != goPoint)
                {
                    goPoint.transform.parent = goLine.transform;
                    goPoint.transform.localPosition = Vector3.zero;
                    goPoint.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    goPoint.name = "point_" + i;

                    goLine.GetComponent<BaseAirLineInfo>().tranPoints.Add(goPoint.transform);
                }
            }
        }

        // The preview line is a child of the path root and is colored from red at its start to
        // blue at its end.
        GameObject goTempLine = new GameObject();
        goTempLine.AddComponent<LineRenderer>();
        goTempLine.transform.parent = goLine.transform;
        goTempLine.name = "preview line";
        goTempLine.GetComponent<LineRenderer>().widthMultiplier = 0.1f;
        goTempLine.GetComponent<LineRenderer>().material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        goTempLine.GetComponent<LineRenderer>().startColor = Color.red;
        goTempLine.GetComponent<LineRenderer>().endColor = Color.blue;
        item.previewLine = goTempLine.GetComponent<LineRenderer>();
    }

    public void RemoveLineItem()
    {
        if (units.Length > 0)
        {
            Transform curTrans = units[units.Length - 1].tranLineRoot;
            // The branch guarantees Length > 0, so the clamp always yields Length - 1.
            System.Array.Resize<CurvePathItem>(ref units, Mathf.Clamp(units.Length - 1, 0, units.Length - 1));

            if (null != curTrans)
            {
                // DestroyImmediate is used because Destroy cannot be used in edit mode.
                DestroyImmediate(curTrans.gameObject);
            }
        }
    }

    public void RemoveAllLineItem()
    {
        for (int i = 0; i < units.Length; i++)
        {
            Transform curTrans = units[i].tranLineRoot;
            if (null != curTrans)
            {
                DestroyImmediate(curTrans.gameObject);
            }
        }

        // Every child object is destroyed before the array is emptied, so no root outlives its
        // entry.
        System.Array.Resize<CurvePathItem>(ref units, 0);
    }

    public void DrawAirLines(CurvePathItem curvePathItem, int index)
    {
        if (null == curvePathItem.previewLine)
        {
            return;
        }

        List<Vector3> lstSrc = new List<Vector3>();
        List<Transform> listTrans = curvePathItem.tranLineRoot.GetComponent<BaseAirLineInfo>().tranPoints;
        for (int i = 0; i < listTrans.Count; i++)
        {
            Vector3 vec = listTrans[i].localPosition;
            // Depth is dropped, so the preview curve lies in the path root's local XY plane. Saved
            // data still keeps z.
            vec.z = 0f;
            lstSrc.Add(vec);
        }

        LineRenderer LR = curvePathItem.previewLine;
        // The number of drawn points is whatever AirPathBezier returns. positionCount is set first
        // so every SetPosition index below is valid.
        List<Vector3> lstDes = ElnoNia.AirPathBezier.InitbyBessel(lstSrc);
        LR.positionCount = lstDes.Count;

        //画表现线
        for (int i = 0; i < lstDes.Count; i++)
        {
            Vector3 vec = lstDes[i];
            LR.SetPosition(i, vec);
        }
    }
    #endregion

    #region XML数据处理
    public void LoadXmlData()
    {
        // Existing paths are cleared even when the file turns out to be missing, which leaves no
        // paths at all.
        RemoveAllLineItem();

        string fullPath = Application.dataPath + strPath;
        if (!File.Exists(fullPath))
        {
            return;
        }

        XmlDocument doc = new XmlDocument();
        // With no resolver, loading fetches no external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(fullPath);

        // Expects a "Root" element whose children each describe one path with Id, Name and
        // PositionData attributes, as SaveXmlData writes them.
        XmlNodeList node = doc.SelectSingleNode("Root").ChildNodes;

        var node_count = node.Count;
        for (int i = 0; i < node_count; i++)
        {
            XmlElement element = node[i] as XmlElement;
            // int.Parse throws if Id is missing or not numeric, and that exception ends the load
            // part-way through.
            int id = int.Parse(element.GetAttribute("Id"));
            string strName = element.GetAttribute("Name");
            string strData = element.GetAttribute("PositionData");

            // Entries with empty PositionData are skipped, so no path is created for them.
            if (!string.IsNullOrEmpty(strData))
            {
                List<Vector3> vec3List = UtilTools.StringToVector3(strData);
                AddLineItem(id, strName, vec3List);
            }
        }
    }

    public void SaveXmlData()
    {
        string path = Application.dataPath + strPath;
        // The file is always rewritten from scratch from the current units.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        if (!File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Root");
            for (int i = 0; i < units.Length; i++)
            {
                XmlElement element = doc.CreateElement("Data");
                element.SetAttribute("Id", units[i].nIndex.ToString() );
                element.SetAttribute("Name", units[i].strTag);

                string strPosition = string.Empty;
                // Saves local positions, including z, each followed by ";". The stored string
                // therefore ends with a separator. UtilTools.StringToVector3 reads this format
                // back on load.
                List<Transform> listTrans = units[i].tranLineRoot.GetComponent<BaseAirLineInfo>().tranPoints;
                for (int index = 0; index < listTrans.Count; index++)
                {
                    Vector3 vec = listTrans[index].localPosition;
                    strPosition = strPosition + UtilTools.Vector3String(vec) + ";";
                }
                element.SetAttribute("PositionData", strPosition);
                root.AppendChild(element);
            }

            doc.AppendChild(root);
            doc.Save(path);
        }
    }
    #endregion
}
