/*
 * Loads air curve definitions from XML text and samples Bezier curves from waypoint lists.
 * LoadXmlData fetches the text through the environment and walks the children of Root. It passes
 * each PositionData attribute to StringToVector3 to get that curve's points. InitbyBessel
 * evaluates the recursive Bezier helper at fixed steps into one static list that every call
 * shares. Vector3String writes one point in the comma form that the parser reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml;

using CyroZa;
using UnityEngine;

namespace ElnoNia
{
    // 空间曲线信息
    public class AirCurveLine
    {
        public int nIndex = -1;         // 消息的标识
        public string strAirName = string.Empty; // 配置文件中的名称
        /// <summary>
        /// Stays an empty list when the PositionData attribute is missing or empty.
        /// </summary>
        public List<Vector3> pointList = new List<Vector3>();    // 空间曲线上的点列表
    }

    // 空间曲线配置数据读取
    public class AirCurveDataCfg
    {
        static public List<AirCurveLine> LoadXmlData(ILogicRunEnvironment env, string path, string tmx_name)
        {
            List<AirCurveLine> list = new List<AirCurveLine>();

            string xmlStr = env.GetTextData(tmx_name, path);
            // Empty text returns an empty list rather than throwing.
            if (xmlStr.Length == 0)
            {
                LogHelper.InfoFormat("Load xml error. Xml data len {0}. -----------------------------", tmx_name);
                // 做下容错处理
                return list;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlStr);
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes; // 获取Root节点的所有子节点
            for (int i = 0; i < nodeList.Count; i++) 
            {
                AirCurveLine curLine = new AirCurveLine();
                // The cast requires every child of Root to be an element; a comment or text node
                // would throw.
                XmlElement xe = (XmlElement)nodeList[i];
                // A missing Id gives an empty string, so int.Parse throws a FormatException.
                curLine.nIndex = int.Parse(xe.GetAttribute("Id"));
                curLine.strAirName = xe.GetAttribute("Name");
                string strPositionData = xe.GetAttribute("PositionData");
                if (!string.IsNullOrEmpty(strPositionData))
                {
                    curLine.pointList = AirPathBezier.StringToVector3(strPositionData);
                }
                list.Add(curLine);
            }

            return list;
        }
    }

    // 组建贝塞尔曲线
    public class AirPathBezier
    {
        /// <summary>
        /// This list is shared and returned by reference, so each InitbyBessel call clears and
        /// overwrites the previous caller's result.
        /// </summary>
        static List<UnityEngine.Vector3> mPtList = new List<UnityEngine.Vector3>();
        const int pointCount = 30;      // 曲线上关键点数量

        static public List<UnityEngine.Vector3> InitbyBessel(List<UnityEngine.Vector3> wayPoint)
        {
            mPtList.Clear();
            if (wayPoint == null || wayPoint.Count <= 0)
            {
                return mPtList;
            }

            UnityEngine.Vector3 middle = UnityEngine.Vector3.zero;
            // t runs from 0 to 29/30 in 1/30 steps, so the sample at t = 1 is never taken.
            for (int i = 0; i < pointCount; i++)
            {
                middle = Bezier(i / (float)pointCount, wayPoint);
                mPtList.Add(middle);
            }
            return mPtList;
        }

        static public string Vector3String(Vector3 v)
        {
            // Writes "x,y,z"; several points must be joined with ';' to match StringToVector3.
            StringBuilder sb = new StringBuilder();
            sb.Append(v.x); sb.Append(",");
            sb.Append(v.y); sb.Append(",");
            sb.Append(v.z);
            return sb.ToString();
        }

        static public List<Vector3> StringToVector3(string strPositionData)
        {
            List<Vector3> vecList = new List<Vector3>();
            if (!string.IsNullOrEmpty(strPositionData))
            {
                // With an input like "1,2,3;4,5,6;", the trailing empty segment is skipped.
                string[] strVecArray = strPositionData.Split(';');
                for (int i = 0; i < strVecArray.Length; i++)
                {
                    if (string.IsNullOrEmpty(strVecArray[i]))
                    {
                        continue;
                    }

                    string[] strV = strVecArray[i].Split(',');
                    Vector3 v = Vector3.zero;
                    // float.Parse uses the current culture. A segment with fewer than three
                    // components throws.
                    v.x = float.Parse(strV[0]);
                    v.y = float.Parse(strV[1]);
                    v.z = float.Parse(strV[2]);
                    vecList.Add(v);
                }
            }
            return vecList;
        }

        /// <summary>
        /// Uses de Casteljau reduction. Each level interpolates neighbouring points, leaving one
        /// fewer point, until one remains. For A, B, C at t = 0.5, the first level gives (A+B)/2
        /// and (B+C)/2, and the next gives (A+2B+C)/4.
        /// </summary>
        private static UnityEngine.Vector3 Bezier(float t, List<UnityEngine.Vector3> pVec3)
        {
            if (pVec3.Count < 2)
            {
                return pVec3[0];
            }

            List<UnityEngine.Vector3> vec3List = new List<UnityEngine.Vector3>();
            UnityEngine.Vector3 halfPoint = UnityEngine.Vector3.zero;
            for (int i = 0; (i < pVec3.Count - 1); i++)
            {
                halfPoint = ((float)1 - t) * pVec3[i] + t * pVec3[i + 1];
                vec3List.Add(halfPoint);
            }

            return Bezier(t, vec3List);
        }

        private static UnityEngine.Vector3 MirrorPointOnXDir(UnityEngine.Vector3 src, float center_x)
        {
            UnityEngine.Vector3 pt = UnityEngine.Vector3.zero;

            float rt_x = (src.x - center_x);
            float sy_x = (-rt_x) + center_x;

            pt.x = sy_x;
            pt.y = src.y;
            pt.z = src.z;
            return pt;
        }
    }
}
