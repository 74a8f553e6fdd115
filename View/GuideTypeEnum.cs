/// <summary>
/// GuideItem.nGuideType, as GuideConfig's GuideType attribute gives it (0, the default, is neither).
/// </summary>
public enum GuideTypeEnum
{
    Ggt_ButtonClick = 1,   // 按钮点击
    Ggt_Dialogue = 2,      // 对话
}

/// <summary>
/// GuideItem.nOpenCtrlFireState, from GuideConfig's OpenCtrlFireState attribute; any other value
/// (0, the default) leaves firing alone.
/// </summary>
public enum GuideFireStateEnum
{
    Ggfse_True = 1,
    Ggfse_False = 2,       // 需要关闭开火
}
