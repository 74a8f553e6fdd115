/*
 * Asset types for red-point nodes: each entry gives a node class through rpKind, its key
 * uniqueFlag and its children's keys, and RedPointDataList holds the entries RedPointManager
 * loads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RedPoint
{
    public class RedPointData : ScriptableObject
    {
        public RedPointKind rpKind;
        public string uniqueFlag;
        public string[] children;
    }

    public class RedPointDataList : ScriptableObject
    {
        public List<RedPointData> RPDataList = new List<RedPointData>();
    }
}
