/*
 * Declares only enums. PanelKind's zero default is None, while RedPointKind's zero default is
 * RedPointNode.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 节点类型枚举。
    /// </summary>
    public enum RedPointKind
    {
        RedPointNode,
        ZhuanPanRPNode,
    }
    /// <summary>
    /// 红点系统挂红点的面板枚举，
    /// </summary>
    public enum PanelKind
    {
        None,
        MainPanel,
        ZhuanPanPanel,
    }
}
