using CyroZa;
using System;
using UnityEngine;

namespace View
{

    /// <summary>
    /// prebale 对象池化 组件- 扩展版
    /// <para>
    /// - 被池化 GameObject 包含该 组件 交由 PoolMgr 管理
    /// </para>
    /// </summary>
    public class GOCmpObjInPoolEx : MonoBehaviour, IDisposable, IObjInPoolEx
    {
        private ObjPoolEx<GOCmpObjInPoolEx> mPool;
        private string mPrefabPath = string.Empty;

        #region 锁

        /// <summary>
        /// 绑定到 prefab 上去的唯一键
        /// </summary>
        /// <returns></returns>
        public string GetUniqueKey()
        {
            return mPrefabPath;
        }

        /// <summary>
        /// 回收动作前的必要动作
        /// </summary>
        public void PreReclaim() { }

        public void InitPreUse(string prefab_path, object pool)
        {
            mPrefabPath = prefab_path;
            // The "as" cast leaves mPool null when the argument is not an ObjPoolEx of this type.
            mPool = pool as ObjPoolEx<GOCmpObjInPoolEx>;
        }
        #endregion 锁

        #region life cycle

        /// <summary>
        /// Resets the key to empty, so the object no longer reports a prefab.
        /// </summary>
        public void Dispose()
        {
            mPrefabPath = String.Empty;
            mPool = null;
        }

        // Use this for initialization
        void Start() { }

        // Update is called once per frame
        void Update() { }

        #endregion life cycle
    }
}
