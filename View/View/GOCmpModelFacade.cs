/*
 * Holds a facing direction, which starts as EGameBoardDir.Cur and is readable through Dir, along
 * with flicker timing fields and a list of unit GameObjects. Every Unity lifecycle hook here is
 * empty, so nothing in this class changes them.
 */
using System.Collections.Generic;
using UnityEngine;
using CyroZa;
using ElnoNia;

namespace View
{
    /// <summary>
    /// 模型 GameObject Component
    /// </summary>
    public class GOCmpModelFacade : MonoBehaviour 
    {
        #region 常量

        private const float ALPHA_SCALE_MINI = 0.2f;

        #endregion

        #region 公开态
        /// <summary>
        /// These are public so they can be set in the Inspector or by other code.
        /// </summary>
        public float mFlickerAnimIntervalSec_Half;
        public float mFlickerAnimCDSec;
        #endregion 公开态

        #region 私有态

        private EGameBoardDir mDir = EGameBoardDir.Cur;
        private Vector2 mFinalUnitSize = Vector2.one;

        private List<GameObject> mUnitGOList = new List<GameObject>();

        #endregion 私有态

        #region 属性

        public EGameBoardDir Dir
        {
            get { return mDir; }
        }
        #endregion 属性


        #region life cycle
        void OnEnable() { }
        void OnDisable() { }

        void Start() { }

        void Update() { }

        #endregion life cycle
    }
}
