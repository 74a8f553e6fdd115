namespace ElnoNia
{
    /// <summary>
    /// Null is -1, so the default value 0 matches no named member.
    /// </summary>
    public enum EMoveCause
    {
        Null = -1,

        Drag = 4,           // 拖转UI; 或者动画点;
        JustMove = 6,       // 客户端直接位移
    }
}
